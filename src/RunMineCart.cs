/*
 * Runs a mine cart once on its first collision with anything. After delay it plays the Running
 * animation with a cart sound. When animations stop, it plays Door Opening and a stop sound at the
 * player. A player respawn rewinds both animations and allows another run.
 */
using UnityEngine;
using System.Collections;

public class RunMineCart : MonoBehaviour {

	public float delay = 0.1f;
	public float animSpeed = 1;

	private bool running;

	private Animation anim;

	void Awake () {
		Messenger<GameObject>.AddListener("Respawn", onRespawn);
	}

	void OnDestroy () {
		Messenger<GameObject>.RemoveListener("Respawn", onRespawn);
	}

	// Use this for initialization
	void Start () {
		anim = animation;
	}

	void onRespawn(GameObject go)
	{
		if(Player.gameObject == go)
		{
			// Speed and time 0 rewind both states and hold them still.
			AnimationState state = anim["Running"];
			state.speed = 0;
			state.time = 0;

			AnimationState doorState = anim["Door Opening"];
			doorState.speed = 0;
			doorState.time = 0;

			anim.Play();

			running = false;
			// Stopping by name only affects a coroutine started by name, which is why
			// StartCoroutine also uses the string.
			StopCoroutine("StartMinecart");
			MasterAudio.StopAllOfSound("Minecart");
		}
	}
	
	void OnCollisionEnter () {
		if(!running){
			StartCoroutine("StartMinecart");
			running = true;
		}
	}

	IEnumerator StartMinecart(){
		yield return new WaitForSeconds(delay);
		anim["Running"].speed = animSpeed;
		anim.Play("Running");
		
		MasterAudio.PlaySoundAndForget("Minecart");

		// Polls each frame until no animation on this component is playing.
		while(anim.isPlaying){
			yield return null;
		}
		MasterAudio.StopAllOfSound("Minecart");
		anim["Door Opening"].speed = animSpeed;
		anim.Play("Door Opening");
		MasterAudio.PlaySound3DAtTransformAndForget("Lift Stop", Player.gameObject.transform);
	}
}
