using UnityEngine;
using System.Collections;

public class BubbleSpawner : MonoBehaviour {
	
	//the bubble particle system prefab
	public GameObject particles;
	
	//the length of time the bubbler lasts before being killed
	public float bubbleTime;
	
	//the level where the bubbles are killed
	public Transform bubbleKillerLevel;
	
	//transforms to control position
	private Transform ballT, partT, bubbleKill;
	
	//tests to see if the particle has played
	public bool played = false;
	
	
	void Awake () {
		// Paired with the removal in OnDestroy.
		Messenger<GameObject>.AddListener("Respawn", onRespawn);
	}
	
	
	void OnDestroy () {
		Messenger<GameObject>.RemoveListener("Respawn", onRespawn);
	}
	
	
	void OnTriggerEnter (Collider col) {
		// Fires only once until a respawn clears played.
		if(col.CompareTag("Ball") && !played) {
			//set the ball and instantiate the particle system
			ballT = col.transform;
			partT = ((GameObject)Instantiate(particles, ballT.position, Quaternion.identity)).transform;
			
			//bubble kill level to follow on the Y axis only
			bubbleKill = partT.GetChild(0);
			
			//start the particle system in the sequence
			StartCoroutine(bubblesFollow());
			
			//dont play again
			played = true;
		}
	}
	
	
	IEnumerator bubblesFollow () {
		float phaseStartTime = Time.time;
		
		//for the bubble time move the system around
		while(Time.time < phaseStartTime + bubbleTime) {
			partT.position = ballT.transform.position;
			bubbleKill.position = bubbleKillerLevel.position;
			
			// Moves once per physics step to keep pace with the ball.
			yield return new WaitForFixedUpdate();
		}
		
		//delete the system
		Destroy(partT.gameObject);
	}
	
	
	void onRespawn (GameObject go) {
		//set to false so see if the system has to play again
		if (Player.gameObject == go){
			// Stops the follow loop so the trigger can fire again after the respawn, and removes
			// the bubbles that the loop would have destroyed.
			StopAllCoroutines();
			if (partT != null) Destroy(partT.gameObject);
			
			played = false;
		}
	}
}
