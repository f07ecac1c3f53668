/*
 * While this object exists, the game and environment buses are silenced and playlists paused so
 * only the song plays. OnDestroy undoes each of these steps.
 */
using UnityEngine;

public class PlayCreditsTrack : MonoBehaviour {

	public string song;

	// Use this for initialization
	void Start () {
		MasterAudio.SetBusVolumeByName("Game FX", 0);
		MasterAudio.SetBusVolumeByName("Environment", 0);
		MasterAudio.PauseAllPlaylists();
		MasterAudio.PlaySoundAndForget(song);
	}

	void OnDestroy()
	{
		MasterAudio.SetBusVolumeByName("Game FX", 1);
		MasterAudio.SetBusVolumeByName("Environment", 1);
		MasterAudio.ResumeAllPlaylists();
		MasterAudio.StopAllOfSound(song);
	}

}
