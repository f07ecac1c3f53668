// Stand-in for the NGUI plug-in's UILabel, written from its callers in src/: a widget that keeps its text.
using UnityEngine;

public class UILabel : UIWidget
{
	public string text = "";
}
