/*
 * Ends the level when the player touches this object. Trigger contact always counts, and collision
 * counts only when useTriggerOnly is false. WinLevel announces completion and fades two audio
 * buses. After two seconds it pauses the ball and parents it here. A player respawn undoes all of
 * this.
 */
using UnityEngine;
using System.Collections;

public class LevelEnd : MonoBehaviour {

	/// <summary>
	/// Set by WinLevel to block repeated wins until the player respawns.
	/// </summary>
	private bool completed;
	public bool useTriggerOnly = true;

	void Awake () {
		Messenger<GameObject>.AddListener("Respawn", onRespawn);
	}

	void OnDestroy() {
		Messenger<GameObject>.RemoveListener("Respawn", onRespawn);
	}

	void OnCollisionEnter(Collision col)
	{
		if(!useTriggerOnly)
		{
			if(Player.gameObject == col.gameObject)
			{
				if(!completed) WinLevel();
			}
		}
	}

	void OnTriggerEnter(Collider col)
	{
		if(Player.gameObject == col.gameObject)
		{
			if(!completed) WinLevel();
		}
	}

	void onRespawn(GameObject go)
	{
		if(Player.gameObject == go)
		{
			completed = false;
			// Cancels a pending pause or fade first, or the fade would keep lowering the volumes
			// restored below.
			StopAllCoroutines();
			MasterAudio.SetBusVolumeByName("Game FX", 1);
			MasterAudio.SetBusVolumeByName("Environment", 1);
			Messenger<GameObject, bool>.Broadcast("PauseBall", Player.gameObject, false);

			Player.gameObject.transform.parent = null;
		}
	}

	public void WinLevel()
	{
		Messenger.Broadcast("LevelComplete");
		StartCoroutine(pauseBall());

		completed = true;
		StartCoroutine(fadeBuses(2));
	}

	IEnumerator pauseBall()
	{
		yield return new WaitForSeconds(2);
		Messenger<GameObject, bool>.Broadcast("PauseBall", Player.gameObject, true);
		Player.gameObject.transform.parent = transform;
	}
	
	IEnumerator fadeBuses(float duration)
	{
		float startTime = Time.realtimeSinceStartup;
		float endTime = startTime + duration;
		
		while(endTime > Time.realtimeSinceStartup)
		{
			// Falls linearly from 1 toward 0 in unscaled time: one second into a 2 second fade
			// gives 0.5.
			float vol = (endTime - Time.realtimeSinceStartup) / duration;
			MasterAudio.SetBusVolumeByName("Game FX", vol);
			MasterAudio.SetBusVolumeByName("Environment", vol);
			
			yield return null;
		}
	}
	
}
