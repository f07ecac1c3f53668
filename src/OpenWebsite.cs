/*
 * On click, opens a fixed web address in the platform's browser.
 */
using UnityEngine;

public class OpenWebsite : MonoBehaviour
{
	void OnClick ()
	{
		Application.OpenURL ("http://www.studio.example");
	}
}
