/*
 * Spins a rigidbody rotor about axis at a target speed; a PID controller turns the gap between
 * target and measured spin into a torque impulse each physics step. A matching "ButtonActivated"
 * message starts it. A "Respawn" for the player restores the rotor's rotation and the speed,
 * direction and running values captured in Start, and sends "Reset" to each child.
 */
using UnityEngine;

public class Turn : MonoBehaviour {
	public float speed = 1;
	public bool reverse = false;
	public Vector3 axis = Vector3.up;
	public Rigidbody rotor;
	public bool running = true;
	public int controlID = -1;

	public PID pid = new PID (1, 0.5f, 0.001f); // min 1.5 0.25 0.5, use 1, 0.5, .001 for marble loop

	Vector3 localAxis;
	Quaternion startRotation;

	float startSpeed;
	bool startReverse;
	bool startRunning;

	void Awake()
	{
		Messenger<int>.AddListener ("ButtonActivated", onButtonActivated);
		Messenger<GameObject>.AddListener ("Respawn", onRespawn);
	}

	//We need to convert our rotational axis from local space to world space.
	public void Start ()
	{
		// The axis in world space at start, used to give the measured spin its sign.
		localAxis = (rotor.transform.rotation * axis).normalized;
		startRotation = rotor.transform.rotation;

		startSpeed = speed;
		startReverse = reverse;
		startRunning = running;
	}

	void OnDestroy()
	{
		Messenger<int>.RemoveListener ("ButtonActivated", onButtonActivated);
		Messenger<GameObject>.RemoveListener ("Respawn", onRespawn);
	}

	protected void FixedUpdate ()
	{
		if (running) {
			// A spin of 2 rad/s against localAxis gives -2.
			float w = rotor.angularVelocity.magnitude * (Vector3.Dot (rotor.angularVelocity.normalized, localAxis) > 0 ? 1 : -1);

			float torqueValue = pid.Update(reverse ? -speed : speed, w, Time.fixedDeltaTime);
			// Applied in the rotor's local frame, so axis keeps turning with the rotor.
			rotor.AddRelativeTorque(axis * torqueValue, ForceMode.Impulse);
		}
	}

	void onButtonActivated(int id)
	{
		if (controlID == id)
			running = true;
    }
	
	void onRespawn(GameObject go)
	{
		if (Player.gameObject == go) {
			rotor.angularVelocity = Vector3.zero;
			rotor.MoveRotation(startRotation);
			
			reverse = startReverse;
			speed = startSpeed;
			running = startRunning;
			
			foreach(Transform child in transform)
			{
				child.SendMessage("Reset", SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
