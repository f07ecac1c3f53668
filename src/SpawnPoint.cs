/*
 * Spawns the ball at this object and returns registered objects to their start positions. A
 * "RegisterSpawn" message records an object's position in a static dictionary shared by every
 * spawn point; "DeathEffect" is passed on as "Respawn", which moves the object back and clears its
 * motion.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpawnPoint : MonoBehaviour
{
	public static Dictionary<GameObject, Vector3> goSpawns = new Dictionary<GameObject, Vector3>();

	public GameObject ballPrefab;
	public float ballRadius;

	GameObject ball;
	Vector3 startPoint;

	void Awake()
	{
		Messenger<GameObject>.AddListener ("Respawn", Respawn);
		Messenger<GameObject>.AddListener ("RegisterSpawn", RegisterSpawn);
		Messenger<GameObject>.AddListener ("DeathEffect", DeathEffect);
	}

	void Start()
	{
		startPoint = transform.position;
		ball = (GameObject)Instantiate (ballPrefab, startPoint + Vector3.up * ballRadius, Quaternion.identity);
		Player.gameObject = ball;

		Messenger<GameObject, Vector3>.Broadcast("PlayerSpawned", ball.gameObject, startPoint);
	}

	void OnDestroy()
	{
		Messenger<GameObject>.RemoveListener ("Respawn", Respawn);
		Messenger<GameObject>.RemoveListener ("RegisterSpawn", RegisterSpawn);
		Messenger<GameObject>.RemoveListener ("DeathEffect", DeathEffect);
	}

	public void DeathEffect(GameObject go)
	{
		Messenger<GameObject>.Broadcast ("Respawn", go);
	}

	public void RegisterSpawn(GameObject go)
	{
		// Dictionary.Add throws if the same object registers twice.
		goSpawns.Add (go, go.transform.position);
	}

	public void Respawn(GameObject go)
	{
		// Throws KeyNotFoundException for an object that never registered.
		go.transform.position = goSpawns[go];
		go.rigidbody.velocity = Vector3.zero;
		go.rigidbody.angularVelocity = Vector3.zero;
		go.rigidbody.angularDrag = ballPrefab.rigidbody.angularDrag;

		if (go == Player.gameObject) {
		}
	}
}
