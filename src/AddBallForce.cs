/*
 * Pushes colliders tagged Ball by newForce, scaled by frame time, on trigger entry and on each
 * step they stay inside.
 */
using UnityEngine;

public class AddBallForce : MonoBehaviour {

	public Vector3 newForce;

	void OnTriggerEnter(Collider col)
	{
		if(col.CompareTag("Ball"))
		{
			col.rigidbody.AddForce(newForce * Time.deltaTime);
		}
	}

	void OnTriggerStay(Collider col)
	{
		if(col.CompareTag("Ball"))
		{
			col.rigidbody.AddForce(newForce * Time.deltaTime);
		}
	}
}
