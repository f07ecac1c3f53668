using UnityEngine;

/// <summary>
/// Brakes the ball while it is inside this trigger and gives back its drag once it drops under
/// desiredSpeed or leaves.
/// </summary>
public class SlowBall : MonoBehaviour 
{
	public float brakesValue; //How much to slow down the ball by, think of this as the amount of friction
	public float desiredSpeed; // what should be the speed at which the ball should be slowed down at
	private float savedDrag; // this remembers the original drag value for reseting later

	private void OnTriggerEnter (Collider col) // if the collider that entered this triggerbox is tagged as the ball
	{
		if(col.CompareTag("Ball"))
		{
			// The drag is captured on entry so the exit and the speed check below can put it back.
			savedDrag = col.rigidbody.drag; // store the original drag value for the ball
		}
	}

	//Upon collider exit of the triggerCollider...
	private void OnTriggerExit (Collider col)
	{
		if(col.CompareTag("Ball"))
		{
			col.rigidbody.drag = savedDrag; // ...revert the drag of the ball to its prior value.
		}
	}

	private void OnTriggerStay(Collider col) // while the ball is within the collider volume do the following
	{
		if(col.CompareTag("Ball")) // if the ball is faster than the desired speed on any axis
		{
			// Each component's size is compared, so braking starts as soon as any single one exceeds
			// desiredSpeed, whichever way the ball goes.
			if (Mathf.Abs(col.rigidbody.velocity.x) > desiredSpeed || Mathf.Abs(col.rigidbody.velocity.y) > desiredSpeed || Mathf.Abs(col.rigidbody.velocity.z) > desiredSpeed)
			{
				col.rigidbody.drag = brakesValue; // we slow it down
			}
			// Drag is restored only when all three components are below desiredSpeed; when neither
			// check holds, drag is left as it is.
			if (Mathf.Abs(col.rigidbody.velocity.x) < desiredSpeed) { if(Mathf.Abs(col.rigidbody.velocity.y) < desiredSpeed) { if(Mathf.Abs(col.rigidbody.velocity.z) < desiredSpeed) // once the ball is below the desired speed...
			{
				col.rigidbody.drag = savedDrag; // ...revert back to the original drag we saved earlier
			}}}
		}
	}
}
