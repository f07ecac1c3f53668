using UnityEngine;

///<summary>
/// Interpolates the platform for a lift between two given points.
/// Can be activated either by a button or other trigger (set -1 to ignore), or forced to repeat based upon a timer</summary>
/// <remarks>
/// The timed movement is triggered when the parent object collides with the ball. The movement automatically resumes when the ball moves off the platform. This prevents the ball from knocking off the platform as it moves over edges</remarks>
public class Lift : MonoBehaviour {
	
	/// <summary>
	/// Overwritten in Start with the current position, so the inspector value is ignored.
	/// </summary>
	public Vector3 StartPosition;
	/// <summary>
	/// World-space target, compared exactly against transform.position.
	/// </summary>
	public Vector3 EndPosition;
	public float moveSpeed = 1;
	
	public int controlID = -1;

	public bool repeat;

	public bool cancelStartForce = true;
	public bool cancelEndForce = true;
	public float waitTime = 5;

	/// <summary>
	/// When set, the lift stops at EndPosition after waitTime and does not return by itself.
	/// </summary>
	public bool oneWay;

	private bool moving;
	
	private Rigidbody ballRB;

	private Transform m_trans;
	private Rigidbody rb;

	private Vector3 origStartPosition;
	private Vector3 origEndPosition;

	void Awake () {
		Messenger<int>.AddListener("ButtonActivated", onButtonActivated);
		Messenger<int>.AddListener("ButtonDeactivated", onButtonDeactivated);
		Messenger<GameObject>.AddListener("Respawn", onRespawn);
	}

	void Start() {
		m_trans = transform;
		rb = rigidbody;

		StartPosition = m_trans.position;

		origStartPosition = StartPosition;
		origEndPosition = EndPosition;


		if(repeat){
			StartCoroutine(moveLift());
		}
	}

	void OnDestroy()
	{
		Messenger<int>.RemoveListener("ButtonActivated", onButtonActivated);
		Messenger<int>.RemoveListener("ButtonDeactivated", onButtonDeactivated);
		Messenger<GameObject>.RemoveListener("Respawn", onRespawn);
	}

	private PlaySoundResult soundResult;

	void Reset()
	{
		// Coroutines stop before the snap back so an in-flight run cannot keep moving the
		// platform.
		StopAllCoroutines();
		
		if(soundResult != null) soundResult.ActingVariation.Stop(false);
		
		StartPosition = origStartPosition;
		EndPosition = origEndPosition;
		rb.MovePosition(StartPosition);
		moving = false;
		
		// Only direct children get the message, e.g. SlaveTurn restores its start rotation.
		foreach(Transform child in m_trans)
		{
			child.SendMessage("Reset", SendMessageOptions.DontRequireReceiver);
		}
		
		
		if(repeat){
			StartCoroutine(moveLift());
		}
	}

	private void onRespawn(GameObject go)
	{
		if(Player.gameObject == go)
		{
			Reset();
		}
	}

	private void onButtonActivated( int id ) {
		// The moving check stops a second coroutine from fighting over the platform.
		if( controlID==id && !moving ) {
			StartCoroutine( moveLift() );
		}
	}

	private void onButtonDeactivated( int id ) {
	}

	void OnTriggerEnter(Collider col) {
		if(col.gameObject.CompareTag("Ball")){
			// Held while the ball is inside the trigger; the ball forces apply only then.
			ballRB = col.rigidbody;
			
			if ( !moving ) { StartCoroutine(moveLift() ); }
		}
	}
	void OnTriggerExit(Collider col) {
		if(col.gameObject.CompareTag("Ball")){
			ballRB = null;
			// Moving isn't set false until the lift has finished. Otherwise the ball can not be on it and we never get EndPosition.
		}
	}

	private System.Collections.IEnumerator moveLift() {
		moving = true;
		
		// E.g. Start (0,0,0), End (0,10,0) and moveSpeed 2 give force (0,2,0).
		Vector3 force = (EndPosition-StartPosition).normalized * moveSpeed;
		
		yield return new WaitForFixedUpdate();
		
		soundResult = MasterAudio.PlaySound3DFollowTransform("Lift Move", m_trans);
		MasterAudio.PlaySound3DAtTransformAndForget("Metal Friction", m_trans);
		
		if(null!=ballRB) // Cancel the upwards movement of the ball ...
		{ 			
			if(cancelStartForce)
			{
				ballRB.AddForce(force, ForceMode.Acceleration);
			}
		}
		
		for(;;) {
			// Each fixed step moves at most moveSpeed times the step length, e.g. 1 unit/s at 0.02
			// s covers 10 units in 500 steps.
			Vector3 move = Vector3.MoveTowards(m_trans.position, EndPosition, moveSpeed * Time.deltaTime);
			rb.MovePosition(move);
			
			if(m_trans.position == EndPosition) { // Unfortunately exact comparison is required - otherwise we may overshoot the target and move forever!
				if(null!=ballRB) { // Cancel the downwards movement of the ball ...
					
					if(cancelEndForce)
					{
						ballRB.AddForce(-force, ForceMode.Acceleration);
					}
				}
				break;
			}
			yield return new WaitForFixedUpdate();
		}
		
		MasterAudio.PlaySound3DAtTransformAndForget("Lift Stop", m_trans);
		soundResult.ActingVariation.Stop(false);
		
		float pauseTime = Time.time;
		while(Time.time < pauseTime + waitTime ) {
			yield return new WaitForFixedUpdate();
		}
		
		if(oneWay){
			moving = false;
			yield break;
		}
		
		soundResult = MasterAudio.PlaySound3DFollowTransform("Lift Move", m_trans);
		MasterAudio.PlaySound3DAtTransform("Metal Friction", m_trans);
		
		// Mirrors the outbound forces with signs flipped, since the direction is reversed.
		if(null!=ballRB){ // Apply back up anti gravity to the ball - the equal and opposite force
			
			if(cancelStartForce)
			{
				ballRB.AddForce(-force, ForceMode.Acceleration);
			}
		}
		for(;;) {
			Vector3 move = Vector3.MoveTowards(m_trans.position, StartPosition, moveSpeed * Time.deltaTime);
			rb.MovePosition(move);
			
			if(m_trans.position == StartPosition) {
				if(null!=ballRB) { // Apply back down ball force to return back to natural state as we cease to exert the extra force
					
					if(cancelEndForce)
					{
						ballRB.AddForce(force, ForceMode.Acceleration);
					}
				}
				break;
			}
			yield return new WaitForFixedUpdate();
		}
		
		MasterAudio.PlaySound3DAtTransformAndForget("Lift Stop", m_trans);
		soundResult.ActingVariation.Stop(false);

		if(repeat){
			pauseTime = Time.time;
			while(Time.time < pauseTime + waitTime ) {
				yield return new WaitForFixedUpdate();
			}
			// A fresh run keeps moving true throughout, so triggers and buttons cannot start a
			// parallel one.
			StartCoroutine(moveLift());
		}else{
			moving = false;
		}
	}
}
