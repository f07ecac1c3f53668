/*
 * On click, broadcasts eventString with id as its int argument.
 */
using UnityEngine;

public class OnButtonPressInt : MonoBehaviour
{
	public string eventString;
	public int id;

	void OnClick ()
	{
		Messenger<int>.Broadcast (eventString, id);
	}
}
