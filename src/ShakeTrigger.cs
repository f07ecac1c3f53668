/*
 * When a ButtonActivated message carries its controlID, it broadcasts itself as the ShakeTrigger
 * message argument, along with the shake curves set in the editor.
 */
using UnityEngine;

public class ShakeTrigger : MonoBehaviour {

	public bool shakeCamera;
	public AnimationCurve shakeSpeed;
	public AnimationCurve shakeAmount;

	/// <summary>
	/// The default -1 matches only a button broadcast with id -1.
	/// </summary>
	public int controlID = -1;

	void Awake () {
		Messenger<int>.AddListener("ButtonActivated", onButtonActivated);
	}


	void OnDestroy () {
		Messenger<int>.RemoveListener("ButtonActivated", onButtonActivated);
	}

	void onButtonActivated(int id){
		if(controlID == id){
			Messenger<ShakeTrigger>.Broadcast("ShakeTrigger", this);
		}
	}
}
