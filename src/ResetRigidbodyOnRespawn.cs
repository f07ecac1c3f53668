/*
 * Makes the rigidbody kinematic once it falls below y = -100. On player respawn it restores the
 * starting kinematic setting.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class ResetRigidbodyOnRespawn : MonoBehaviour {

	private Transform m_trans;
	private Rigidbody rb;
	private bool startIsKinematic;

	void Awake () {
		Messenger<GameObject>.AddListener("Respawn", onRespawn);
	}

	void Start () {
		m_trans = transform;
		rb = rigidbody;
		startIsKinematic = rb.isKinematic;
	}

	void OnDestroy () {
		Messenger<GameObject>.RemoveListener("Respawn", onRespawn);
	}

	private void FixedUpdate(){
		// Force kinematic so we don't fall off the level
		if(m_trans.position.y < -100){
			rb.isKinematic = true;
		}
	}

	private void onRespawn(GameObject go)
	{
		if(Player.gameObject == go)
		{
			if(gameObject.activeInHierarchy)
			{
				rb.isKinematic = startIsKinematic;
				// Velocities are zeroed only for a body that starts dynamic, so it does not carry
				// old motion after the reset.
				if(!startIsKinematic){
					rb.angularVelocity = Vector3.zero;
					rb.velocity = Vector3.zero;
				}
			}
		}
	}
}
