/*
 * On click, broadcasts the message named by eventString.
 */
using UnityEngine;

public class OnButtonPress : MonoBehaviour
{
	public string eventString;

	void OnClick ()
	{
		Messenger.Broadcast (eventString);
	}
}
