// Stand-in for the NGUI plug-in's UICenterOnChild, written from its callers in src/: remembers the child it centred on;
// when it starts with nothing centred, it centres on its nearest active child.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
	GameObject mCenteredObject;

	public GameObject centeredObject { get { return mCenteredObject; } }

	// With nothing centred yet, it centres on its active child nearest to its own position.
	void Start ()
	{
		if (mCenteredObject != null)
			return;
		Transform nearest = null;
		foreach (Transform child in transform)
			if (child.gameObject.activeSelf && (nearest == null || (child.position - transform.position).sqrMagnitude < (nearest.position - transform.position).sqrMagnitude))
				nearest = child;
		CenterOn (nearest);
	}

	public void CenterOn (Transform target)
	{
		mCenteredObject = target != null ? target.gameObject : null;
	}
}
