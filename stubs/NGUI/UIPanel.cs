// Stand-in for the NGUI plug-in's UIPanel, written from its callers in src/: a panel whose alpha stays between 0 and 1.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	[SerializeField] float mAlpha = 1f;

	public float alpha {
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01 (value); }
	}
}
