using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Treats a set of buttons as a combination lock: each press or release of a listed button toggles
/// its stored state, and when every state equals its required state the pad broadcasts its own
/// controlId as an activation. Once fired it ignores all input until the player respawns.
/// </summary>
public class CodePad : MonoBehaviour {
	
	public int controlId;
	public bool fired;
	public int resetId;
	
	public List<ButtonProp> buttons;
	
	[System.Serializable]
	public class ButtonProp {
		public int triggerIndex;
		public bool requiredState;
		public bool currentState;
	}

	private void Awake () {
		Messenger<int>.AddListener("ButtonActivated", onButtonActivated);
		// Deactivations use the same handler, so releasing a button toggles its state just like
		// pressing it.
		Messenger<int>.AddListener("ButtonDeactivated", onButtonActivated);
		Messenger<GameObject>.AddListener("Respawn", onRespawn);
	}

	private void OnDestroy () {
		Messenger<int>.RemoveListener("ButtonActivated", onButtonActivated);
		Messenger<int>.RemoveListener("ButtonDeactivated", onButtonActivated);
		Messenger<GameObject>.RemoveListener("Respawn", onRespawn);
	}
	
	private void onButtonActivated (int buttonID) {
		if (!fired) {
			// Assumed solved, then cleared by any button whose state differs from its requirement;
			// keepGoing stops an id not in the list from firing the pad.
			fired = true;
			bool keepGoing = false;
			foreach (ButtonProp b in buttons) {
				if (b.triggerIndex == buttonID) {
					b.currentState = !b.currentState;
					keepGoing = true;
				}
				if (b.currentState != b.requiredState) {
					fired = false;
				}
			}
			if (fired && keepGoing) {
				Messenger<int>.Broadcast("ButtonActivated", controlId);
			}
			if (buttonID == resetId) {
				foreach (ButtonProp b in buttons) {
					b.currentState = false;
				}
			}
		}
	}
	
	private void onRespawn (GameObject go) {
		if (Player.gameObject == go) {
			StartCoroutine("resetButtons");
			fired = false;
		}
	}
	
	private IEnumerator resetButtons () {
		//Need to wait for physics
		yield return new WaitForFixedUpdate();
		yield return null;
		foreach (ButtonProp b in buttons) {
			Debug.Log("button");
			b.currentState = false;
		}
	}
}
