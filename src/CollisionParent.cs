using UnityEngine;

/// <summary>
/// Parents a Ball-tagged object to parent while it touches this collider, so it rides along, and
/// unparents it on exit.
/// </summary>
public class CollisionParent : MonoBehaviour {

	public Transform parent;
	
	private void OnCollisionEnter (Collision col) {
		if (col.gameObject.CompareTag("Ball")) {
			col.transform.parent = parent;
		}
	}
	
	private void OnCollisionExit (Collision col) {
		if (col.gameObject.CompareTag("Ball")) {
			col.transform.parent = null;
		}
	}
	
}
