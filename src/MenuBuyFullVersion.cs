/*
 * Relays a button press as the "MenuBuyFullVersion" message, with no argument.
 */
using UnityEngine;

public class MenuBuyFullVersion : MonoBehaviour
{
	public void menuBuyFullVersion ()
	{
		Messenger.Broadcast ("MenuBuyFullVersion");
	}
}
