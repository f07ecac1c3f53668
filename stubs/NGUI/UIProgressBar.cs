// Stand-in for the NGUI plug-in's UIProgressBar, written from its callers in src/: a value kept between 0 and 1;
// when it changes, and once at Start, the bar is UIProgressBar.current while its onChange handlers run.
// A scene wires a handler with e.g. slider.onChange.Add (loadOptions.updateMusicVolume).
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	public static UIProgressBar current;

	public List<Action> onChange = new List<Action> ();

	[SerializeField] float mValue = 1f;

	public float value {
		get { return mValue; }
		set {
			float v = Mathf.Clamp01 (value);
			if (v == mValue)
				return;
			mValue = v;
			Changed ();
		}
	}

	// At Start, with no other bar current, the handlers run once so that they see the value the bar starts with.
	void Start ()
	{
		if (current == null)
			Changed ();
	}

	void Changed ()
	{
		UIProgressBar previous = current;
		current = this;
		try {
			foreach (Action handler in onChange.ToArray ())
				if (handler != null)
					handler ();
		} finally {
			current = previous;
		}
	}
}
