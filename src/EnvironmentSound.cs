using UnityEngine;

/// <summary>
/// Plays the named sound group at this object's position once on Start.
/// </summary>
public class EnvironmentSound : MonoBehaviour {

	public string SoundGroupName;
	
	private void Start () {
		MasterAudio.PlaySound3DAtTransform(SoundGroupName, transform);
	}
}
