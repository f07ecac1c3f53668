/*
 * At start, resizes the widget's width so its width-to-height ratio matches the screen's.
 */
using UnityEngine;

public class LockToScreenSize : MonoBehaviour
{
	UIWidget winBox;
	// Use this for initialization
	void Start ()
	{
		winBox = gameObject.GetComponent<UIWidget> ();
		float scrRatio = (float)Screen.width / Screen.height;
		winBox.width = (int)(winBox.height * scrRatio);
	}

}
