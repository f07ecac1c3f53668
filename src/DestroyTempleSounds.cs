using UnityEngine;
using System.Collections;

/// <summary>
/// When the player enters the trigger, plays a boulder impact at the player and a rock collapse at
/// once. It then repeats each on its own random timer, checked every frame, until the player
/// respawns.
/// </summary>
public class DestroyTempleSounds : MonoBehaviour {

	private void Awake () {
		Messenger<GameObject>.AddListener("Respawn", onRespawn);
	}
	
	private void OnDestroy () {
		Messenger<GameObject>.RemoveListener("Respawn", onRespawn);
	}

	private void OnTriggerEnter (Collider col) {
		if (col.gameObject == Player.gameObject) {
			StartCoroutine(makeSounds());
		}
	}

	private IEnumerator makeSounds () {
		// Random.Range with int arguments excludes the upper bound, so the first impact comes
		// after exactly 1 s, collapses follow every 3 to 5 s and later impacts every 3 to 11 s.
		float impactTime = Time.time + Random.Range(1, 2);
		float collapseTime = Time.time + Random.Range(3, 6);
		
		MasterAudio.PlaySound3DFollowTransformAndForget ("Boulder Impact", Player.gameObject.transform);
		MasterAudio.PlaySound ("Rock Collapse");
		
		while (true) {
			if (Time.time > impactTime) {
				impactTime = Time.time + Random.Range(3, 12);
				MasterAudio.PlaySound3DFollowTransformAndForget ("Boulder Impact", Player.gameObject.transform);
			}
			
			if (Time.time > collapseTime) {
				collapseTime = Time.time + Random.Range(3, 6);
				MasterAudio.PlaySound ("Rock Collapse");
			}
			yield return null;
		}
	}
	
	private void onRespawn (GameObject go) {
		if (Player.gameObject == go) {
			StopAllCoroutines();
		}
	}
}
