/*
 * Awake instantiates each assigned camera, audio and UI prefab as a child. The audio prefab is
 * skipped when a MasterAudio already exists. Start applies saved music and sound volumes and sets
 * two buses to full.
 */
using UnityEngine;

public class Scene : MonoBehaviour {

	public GameObject lightingPrefab;
	public GameObject CameraPrefab;
	public GameObject AudioPrefab;
	public GameObject UIPrefab;

	void Awake( ) {
		if( CameraPrefab!=null ) {
			GameObject go = (GameObject)Instantiate( CameraPrefab );
			go.transform.parent = transform;
		}

		// Prevents a second MasterAudio when one already exists in the scene.
		if( AudioPrefab!=null && FindObjectOfType(typeof(MasterAudio))==null ) {
			GameObject go = (GameObject)Instantiate( AudioPrefab );
			go.transform.parent = transform;
		}

		if( UIPrefab!=null ) {
			GameObject go = (GameObject)Instantiate( UIPrefab );
			go.transform.parent = transform;
		}
	}

	void Start() {
		MasterAudio.PlaylistMasterVolume = persistantDataManager.gameData.music;
		MasterAudio.MasterVolumeLevel = persistantDataManager.gameData.soundFX;
		MasterAudio.SetBusVolumeByName("Game FX", 1);
		MasterAudio.SetBusVolumeByName("Environment", 1);
	}
}
