// Stand-in for the NGUI plug-in's UIButton, written from its callers in src/. The host sends OnClick itself (Host.Click);
// an enabled button then calls its onClick handlers, as a scene wires them (e.g. LevelSelect.onPlay).
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
	public bool isEnabled = true;
	public List<Action> onClick = new List<Action> ();

	void OnClick ()
	{
		if (isEnabled)
			foreach (Action handler in onClick.ToArray ())
				handler ();
	}
}
