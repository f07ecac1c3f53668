// Stand-in for the NGUI plug-in's UITable, written from its callers in src/: lays its children out in one row.
using UnityEngine;

public class UITable : MonoBehaviour
{
	public Vector2 padding = Vector2.zero;

	/// <summary>Child i goes to x = i * 2 * padding.x, y = 0, in child order (z is kept).</summary>
	public void Reposition ()
	{
		for (int i = 0; i < transform.childCount; i++) {
			Transform child = transform.GetChild (i);
			child.localPosition = new Vector3 (i * 2f * padding.x, 0f, child.localPosition.z);
		}
	}
}
