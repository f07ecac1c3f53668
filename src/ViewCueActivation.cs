/*
 * Shows or hides this object. It starts in the opposite of triggeredState, switches to
 * triggeredState on a matching "ButtonActivated" message, and returns to its start state when the
 * player respawns.
 */
using UnityEngine;

public class ViewCueActivation : MonoBehaviour
{
	public int controlID;

	public bool triggeredState;

	void Awake()
	{
		Messenger<int>.AddListener("ButtonActivated", onButtonActivated);
		Messenger<GameObject>.AddListener("Respawn", onRespawn);
	}

	void OnDestroy()
	{
		Messenger<int>.RemoveListener("ButtonActivated", onButtonActivated);
		Messenger<GameObject>.RemoveListener("Respawn", onRespawn);
	}
	
	void Start()
	{
		gameObject.SetActive(!triggeredState);
	}

	void onRespawn (GameObject go)
	{
		if (Player.gameObject == go) {
			gameObject.SetActive(!triggeredState);
		}
	}

	void onButtonActivated(int buttonID)
	{
		if (controlID == buttonID ) {
			gameObject.SetActive(triggeredState);
		}
	}
}
