/*
 * Hands the touching ball's rigidbody to the turntable, and clears it when contact ends.
 */
using UnityEngine;

public class TurntableTop : MonoBehaviour
{
	public Turntable turnTable;
	void OnCollisionEnter(Collision col)
	{		
		if (col.gameObject.CompareTag ("Ball"))
		{
			turnTable.ballRB = col.rigidbody;
		}
		
	}	
	void OnCollisionExit(Collision col)
	{		
		if (col.gameObject.CompareTag ("Ball"))
		{
			turnTable.ballRB = null;
		}
	}
}
