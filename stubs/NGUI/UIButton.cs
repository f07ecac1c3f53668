// Stand-in for the NGUI plug-in's UIButton, written from its callers in src/. The host sends OnClick itself (Host.Click).
using UnityEngine;

public class UIButton : MonoBehaviour
{
	public bool isEnabled = true;
}
