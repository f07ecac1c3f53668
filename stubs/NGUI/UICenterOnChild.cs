// Stand-in for the NGUI plug-in's UICenterOnChild, written from its callers in src/: remembers the child it centred on.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
	GameObject mCenteredObject;

	public GameObject centeredObject { get { return mCenteredObject; } }

	public void CenterOn (Transform target)
	{
		mCenteredObject = target != null ? target.gameObject : null;
	}
}
