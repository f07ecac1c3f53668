/*
 * Records the object's world position and rotation in Start and restores them whenever the player
 * respawns.
 */
using UnityEngine;

public class ResetPositionOnRespawn : MonoBehaviour {

	private Transform m_trans;

	private Vector3 startPosition;
	private Quaternion startRotation;

	void Awake () {
		Messenger<GameObject>.AddListener("Respawn", onRespawn);
	}

	void Start () {
		m_trans = transform;
		startPosition = m_trans.position;
		startRotation = m_trans.rotation;
	}

	void OnDestroy () {
		Messenger<GameObject>.RemoveListener("Respawn", onRespawn);
	}

	private void onRespawn(GameObject go)
	{
		if(Player.gameObject == go)
		{
			// Inactive objects keep their current pose on respawn.
			if(gameObject.activeInHierarchy)
			{
				m_trans.position = startPosition;
				m_trans.rotation = startRotation;
			}
		}
	}
}
