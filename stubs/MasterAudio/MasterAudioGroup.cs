// Replacement for the MasterAudio plug-in's sound group: a child of the audio object named as the group,
// with its clip, its volume and its bus; written from its callers in src/.
using UnityEngine;

public class MasterAudioGroup : MonoBehaviour {

	public float volume = 1f;
	public string busName = string.Empty;
	public AudioClip clip;
}
