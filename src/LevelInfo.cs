/*
 * Holds per-level settings. When the player's spawn is registered, it broadcasts whether the
 * player has control. Each frame it adds elapsed time to the player's timer while a player exists
 * and the level is uncompleted.
 */
using UnityEngine;

public class LevelInfo : Singleton<LevelInfo> {

	public GameObject trail;
	public float parTime = 120;
	public string levelName = string.Empty;
	public string nextLevel = "NEXT LEVEL \\o/";
	public bool playerControl = true;

	void Awake () {
		Messenger<GameObject>.AddListener("RegisterSpawn", onSpawned);
	}

	void onSpawned(GameObject go)
	{
		// Spawns of other objects are ignored.
		if(go == Player.gameObject){
			Messenger<bool>.Broadcast("PlayerControl", playerControl);
		}
	}

	void Update () {
		// The level timer runs from the player's spawn until the level is won.
		if(Player.gameObject != null && Player.levelStatus == levelStatus.uncompleted)
			Player.levelTime += Time.deltaTime;
	}

	void OnDestroy () {
		Messenger<GameObject>.RemoveListener("RegisterSpawn", onSpawned);
	}
}
