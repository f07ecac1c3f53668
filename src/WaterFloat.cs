using UnityEngine;
using System.Collections.Generic;

// note that this script requires a trigger on volume this entire object to work
public class WaterFloat : MonoBehaviour 
{
	public float floatHeight = 0; // How high to float the object, you can ignore this if you want
	public float bounceDamp = 0; // How much buoyancy this object should have
	public float newDrag = 0; // The amount of drag in this volume
	public float waterLevel = 0; // The height of the volume
	public Vector3 buoyancyCentreOffset = Vector3.zero; // Allows you to move the objects centre of buoyancy, you can ignore this if you want
	
	public Vector3 riverForce = Vector3.zero;// Our created water force, you can ignore this if you want.

	List<Rigidbody> floaters = new List<Rigidbody>();

	void Start() // on start get the part of the water volume that we need to pay attention to, bounds y
	{
		// This object's y plus the box's half height, replacing the inspector value.
		waterLevel = GetComponent<BoxCollider>().bounds.extents.y + transform.position.y; 
	}

	void OnTriggerEnter (Collider col)
	{
		 // if the object that entered this volume tag is 'Ball'...
		if (col.CompareTag("Ball"))
		{
			col.rigidbody.drag = newDrag;
			// A ball that enters twice without leaving is listed twice and gets the force twice.
			floaters.Add(col.rigidbody);

			MasterAudio.PlaySound("Splash");
		}
	}
	void OnTriggerExit (Collider col) 
	{ 
		if(col.CompareTag("Ball")) // if the object that exited this trigger has a tag of 'Ball'...
		{
			// Reset to a fixed 0.05, not to the drag it had on entry.
			col.rigidbody.drag = 0.05f; // return back to its original drag amount
			floaters.Remove(col.rigidbody);
		}
	}

	void FixedUpdate () 
	{
		floaters.ForEach(f => floatObject(f)); // for each object in our floaters list, apply the floatObject method
	}

	void  floatObject (Rigidbody rb)
	{
		Vector3 buoyancyPos = rb.transform.position + rb.transform.TransformDirection (buoyancyCentreOffset);
		// 1 at the water line, 0 at floatHeight above it; with floatHeight 2, a point 1 below the
		// water gives 1.5. A floatHeight left at 0 counts as 1.
		float forceFactor = 1 - ((buoyancyPos.y - waterLevel) / (floatHeight != 0 ? floatHeight : 1)); // percentage of the object's volume that is submerged
		if (forceFactor > 0) {
			// Counters gravity in proportion to forceFactor, reduced by rising speed times
			// bounceDamp to damp the bobbing.
			Vector3 uplift = -Physics.gravity * (forceFactor - rb.velocity.y * bounceDamp);
			// Divided by horizontal speed, so the river push grows as the ball slows, up to riverForce
			// itself below 1 m/s.
			Vector3 river = riverForce / Mathf.Max(1, Mathf.Abs(Extensions.xz(rb.velocity).magnitude));
			rb.AddForce(uplift + river, ForceMode.Force);
		}
	}
}
