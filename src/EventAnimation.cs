using UnityEngine;
using System.Collections;

/// <summary>
/// Plays animation clips in response to button ids. Each rule whose triggerIndex matches plays its
/// clip forward or reversed; if it names a sound group, that sound plays and fades out once the
/// clip's length has passed. A player respawn freezes the reset clip at a set time and stops and
/// restores every rule's sound.
/// </summary>
public class EventAnimation : MonoBehaviour {

	[System.Serializable]
	public class AnimProp {
		public bool reverse;
		public int triggerIndex = -1;
		public string animationName = string.Empty;
		public string soundGroup = string.Empty;
	}
	
	private Animation anim;
	public AnimProp[] animationRules;
	public string resetAnimationName;
	public float resetAnimationTime;

	private void Awake () {
		Messenger<int>.AddListener("ButtonActivated", onButtonActivated);
		Messenger<GameObject>.AddListener("Respawn", onRespawn);
	}

	private void OnDestroy () {
		Messenger<GameObject>.RemoveListener("Respawn", onRespawn);
		Messenger<int>.RemoveListener("ButtonActivated", onButtonActivated);
	}

	private void Start () {
		anim = gameObject.GetComponent<Animation>();
	}

	private void onButtonActivated (int buttonID) {
		foreach (AnimProp a in animationRules) {
			if (buttonID == a.triggerIndex) {
				if (a.reverse) {
					// Reversed clips start at their end and run at speed -1, so they play back to
					// the start.
					anim[a.animationName].time = anim[a.animationName].length;
					anim[a.animationName].speed = -1;
				} else {
					anim[a.animationName].time = 0;
					anim[a.animationName].speed = 1;
				}
				anim.Play (a.animationName);
				if (a.soundGroup != string.Empty) {
					MasterAudio.PlaySoundAndForget(a.soundGroup);
					StartCoroutine(fadeSound (anim[a.animationName].length, a.soundGroup));
				}
			}
		}
	}
	
	private void onRespawn (GameObject go) {
		if (Player.gameObject == go) {
			// Speed 0 with a set time holds the object at that pose instead of playing the clip.
			anim[resetAnimationName].speed = 0f;
			anim[resetAnimationName].time = resetAnimationTime;
			anim.Play (resetAnimationName);
			StopAllCoroutines();
			foreach (AnimProp a in animationRules) {
				if (a.soundGroup != string.Empty) {
					MasterAudio.StopAllOfSound(a.soundGroup);
					MasterAudio.SetGroupVolume(a.soundGroup, 1f);
				}
			}
		}
	}
	
	private IEnumerator fadeSound (float time, string soundGroup) {
		yield return new WaitForSeconds(time);
		// The fade takes 0.5 s; its callback stops the group and puts its volume back to 1 so the
		// next trigger is audible.
		MasterAudio.FadeSoundGroupToVolume(soundGroup, 0f, 0.5f, onFadeSoundComplete);
	}
	
	public void onFadeSoundComplete (string soundGroup) {
		MasterAudio.StopAllOfSound(soundGroup);
		MasterAudio.SetGroupVolume(soundGroup, 1f);
	}
}
