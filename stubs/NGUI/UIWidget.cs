// Stand-in for the NGUI plug-in's UIWidget, written from its callers in src/: a widget with a size in pixels.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public int width = 100;
	public int height = 100;
}
