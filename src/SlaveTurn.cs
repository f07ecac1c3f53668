/*
 * Each frame rotates this object about its axis by the master rigidbody's motion: signed speed
 * along motionAxis, plus signed angular speed around the master Turn's axis when one exists.
 */
using UnityEngine;

/// <summary>
/// Slave turn.
/// Simple script that turns objects in correspondence to some other turner script. Can be used for elements like cogs.
/// </summary>
public class SlaveTurn : MonoBehaviour {

	public GameObject master;
	public float factor = 1f;
	public Vector3 axis = Vector3.forward;
	public Vector3 motionAxis = Vector3.up;
	public bool calcMovement = true;
	public bool calcRotation = true;

	private Transform m_trans;
	private Vector3 localAxis;
	private Quaternion startRotation;
	private Rigidbody rb;

	void Start () {
		m_trans = transform;
		Turn turn = master.GetComponent<Turn>();
		if(null!=turn) {
			rb = turn.rotor;
			// The axis is taken into world space once here, so later turning of the master does
			// not update it.
			localAxis = (master.transform.rotation*turn.axis).normalized;
		} else {
			rb = master.rigidbody;
			// Without a Turn there is no reference axis, so rotation is not followed.
			calcRotation = false;
		}
		startRotation = m_trans.rotation;
	}

	void Update () {
		float moveFactor = 0f;
		if(calcMovement) {
			Vector3 vel = rb.velocity;
			Vector3 mv = new Vector3(motionAxis.x*vel.x, motionAxis.y*vel.y, motionAxis.z*vel.z);
			// Sign shows whether velocity runs along or against motionAxis: motionAxis up with
			// velocity (0, -2, 0) gives -2.
			moveFactor = mv.magnitude * (Vector3.Dot(motionAxis.normalized,vel.normalized)>0f?1:-1);
		}

		float rotFactor = 0f;
		if(calcRotation) {
			rotFactor = rb.angularVelocity.magnitude * (Vector3.Dot(rb.angularVelocity.normalized,localAxis)>0f?1:-1);;
		}
		// Rad2Deg and deltaTime turn the summed speed into degrees this frame: 1 with factor 1 at
		// 0.02 s gives about 1.15 degrees.
		m_trans.Rotate(axis, (rotFactor+moveFactor) * factor * Mathf.Rad2Deg * Time.deltaTime);
	}

	/// <summary>
	/// Reached by SendMessage("Reset"), which Lift sends to its children on respawn, and restores
	/// the rotation captured in Start.
	/// </summary>
	private void Reset()
	{
		m_trans.rotation = startRotation;
	}
}
