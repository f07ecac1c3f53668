/*
 * Plays the named sound group at the player's position when an object tagged Ball enters this
 * trigger.
 */
using UnityEngine;

public class PlaySoundOnTrigger : MonoBehaviour {

	public string SoundGroupName;

	void OnTriggerEnter(Collider col)
	{
		if(col.CompareTag("Ball"))
		{
			MasterAudio.PlaySound3DAtTransform(SoundGroupName, Player.gameObject.transform);
		}
	}
}
