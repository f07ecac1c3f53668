/*
 * Drives a hinged seesaw: it lowers the center of mass, sets the "Seesaw" sound group volume from
 * angular speed, and restores the start rotation when the player respawns.
 */
using UnityEngine;

public class TiltBridge : MonoBehaviour
{
	HingeJoint joint;

	public Vector3 centerOfMass = Vector3.down;

	Rigidbody rb;
	Quaternion startRotation;
	PlaySoundResult soundResult;

	void Awake()
	{
		Messenger<GameObject>.AddListener ("Respawn", onRespawn);
	}

	// Use this for initialization
	void Start ()
	{
		rb = rigidbody;
		joint = GetComponent<HingeJoint>();
		rb.centerOfMass = centerOfMass;

		startRotation = transform.rotation;

		MasterAudio.SetGroupVolume ("Seesaw", 0);
		MasterAudio.PlaySound3DAtTransformAndForget ("Seesaw", transform);
	}

	void OnDestroy()
	{
		Messenger<GameObject>.RemoveListener ("Respawn", onRespawn);
	}

	void FixedUpdate()
	{
		float angularSpeed = rb.angularVelocity.magnitude;
		// 0.2 rad/s gives volume 0.6; any speed from 1/3 rad/s upward gives full volume.
		MasterAudio.SetGroupVolume ("Seesaw", Mathf.Clamp01 (angularSpeed * 3f));
		// Wakes a tilted body that fell asleep, so physics keeps moving it.
		if (Mathf.Abs (joint.angle) > 0.1f && rb.IsSleeping ()) {
			rb.WakeUp();
		}
	}

	void onRespawn(GameObject go)
	{
		if (Player.gameObject == go) {
			rb.angularVelocity = Vector3.zero;
			rb.MoveRotation(startRotation);
			
			MasterAudio.SetGroupVolume ("Seesaw", 0);
		}
	}
}
