/*
 * On a matching button activation, sets the Turn component's speed and, if reverseOnChange is set,
 * flips its direction; deactivations are received but do nothing.
 */
using UnityEngine;

public class ChangeTurn : MonoBehaviour {

	public int controlId;
	public float speed = 1f;
	public bool reverseOnChange;
	
	private Turn turnScript;
	
	private void Awake () {
		Messenger<int>.AddListener("ButtonActivated", onButtonActivated);
		Messenger<int>.AddListener("ButtonDeactivated", onButtonDeactivated);
	}
	
	private void Start () {
		turnScript = GetComponent<Turn>();
	}
	
	private void OnDestroy () {
		Messenger<int>.RemoveListener("ButtonActivated", onButtonActivated);
		Messenger<int>.RemoveListener("ButtonDeactivated", onButtonDeactivated);
	}
	
	private void onButtonActivated (int buttonID) {
		if (controlId == buttonID) {
			turnScript.speed = speed;
			// Each matching activation toggles reverse again, so two presses restore the original
			// direction.
			turnScript.reverse = reverseOnChange ? !turnScript.reverse : turnScript.reverse;
		}
	}
	
	private void onButtonDeactivated (int buttonID) {
		
	}
}
