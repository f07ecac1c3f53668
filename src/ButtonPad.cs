using UnityEngine;

//handles the button pad
public class ButtonPad : MonoBehaviour {
	
	//this is the physical object  that moves down
	public Transform button;
	public bool isPressed = false;
	public bool stayDown = false;
	
	//this is needed to map a button to a world object
	public int id = 0;
	
	//this allows a level to be reset
	public int resetId = 0;
	
	//plays sounds or not
	public bool playSounds = true;
	
	//internal reference to the buttons up (default) level
	private Vector3 upPos = Vector3.zero;
	
	//the level button is moved to
	private Vector3 downPos = Vector3.zero;
	
	//how far the button is moved
	public float pressDownDistance = 0.1f;
	
	
	void Awake () {
		// The stayDown test here must match the one in OnDestroy, so stayDown should not change
		// after Awake.
		Messenger<GameObject>.AddListener("Respawn", onRespawn);
		
		//this is needed if a pad is stay down, so we can move it up again
		if(stayDown) 
			Messenger<int>.AddListener("ButtonActivated", onButtonActivated);
	}
	
	void Start () {
		// Press depth is measured along the parent's y. With 0.1, the pressed button sits 0.1
		// below its rest position.
		upPos = button.localPosition;
		downPos = button.localPosition;
		downPos.y -= pressDownDistance;
	}
	
	void OnDestroy () {
		Messenger<GameObject>.RemoveListener("Respawn", onRespawn);
		if(stayDown) 
			Messenger<int>.RemoveListener("ButtonActivated", onButtonActivated);
	}
	
	//if the buttons re set then move back upa s well
	void onButtonActivated (int buttonID) {
		// A stayDown pad pops up when a button whose id equals resetId is pressed. With resetId
		// equal to its own id, its own broadcast lifts it straight back up.
		if(buttonID == resetId) {
			isPressed = false;
			if(button != null)
				button.localPosition = upPos;
		}
	}
	
	//reset the bool as well on respawn so the player can activate the button again
	void onRespawn (GameObject go) {
		if (Player.gameObject == go){
			isPressed = false;
			if(button != null)
				button.localPosition = upPos;
		}
	}
	
	//start the button down (if the stay down is false or the button moves back up) and trigger the button activation event
	void OnTriggerEnter (Collider other) {
		if(other.CompareTag("Ball")) {
			// A stayDown pad ignores re-entry until it is reset. Other pads fire on every entry.
			if(!stayDown || !isPressed) {
				isPressed = true;
				if(button != null)
					button.localPosition = downPos;
				
				// The sound names must exist in the MasterAudio setup.
				if(playSounds)
					MasterAudio.PlaySound("Button Down");
				
				//Send the message across the system
				Messenger<int>.Broadcast("ButtonActivated", id);
			}
		}
	}
	
	//move the button down if stay down  is false
	void OnTriggerExit(Collider other) {
		// stayDown pads never send ButtonDeactivated.
		if(other.CompareTag("Ball") && !stayDown) {
			isPressed = false;
			if(button != null)
				button.localPosition = upPos;
			
			if(playSounds)
				MasterAudio.PlaySound("Button Up");
			
			Messenger<int>.Broadcast("ButtonDeactivated", id);
		}
	}
}
