/*
 * Listens for button activations and, when the id matches controlID, replaces the Lift component's
 * start and end positions with the configured ones; the Lift is fetched in Start, after Awake
 * registers the listener.
 */
using UnityEngine;

[RequireComponent(typeof(Lift))]
public class ChangeLiftPositions : MonoBehaviour {

	public float controlID;
	public Vector3 newStartPosition = Vector3.zero;
	public Vector3 newEndPosition = Vector3.zero;
	
	private Lift lift;
	
	private void Awake () {
		Messenger<int>.AddListener("ButtonActivated", onButtonActivated);
	}
	
	private void Start () {
		lift = GetComponent<Lift>();
	}
	
	private void OnDestroy () {
		Messenger<int>.RemoveListener("ButtonActivated", onButtonActivated);
	}
	
	private void onButtonActivated (int buttonID) {
		if (buttonID == controlID) {
			lift.StartPosition = newStartPosition;
			lift.EndPosition = newEndPosition;
		}
	}
}
