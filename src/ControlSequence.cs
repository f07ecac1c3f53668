using UnityEngine;
using System.Collections;

/// <summary>
/// Broadcasts button ids from startId to endId, one every stepTime seconds, in loop, ping-pong or
/// clamp order. It starts again from startId on any respawn or when restartID is activated.
/// </summary>
public class ControlSequence : MonoBehaviour {
	public enum Mode { Loop, PingPong, Clamp }
	private delegate int modeFunction ();
	
	public Mode mode;
	public int startId = 100;
	public int endId = 105;
	public int step = 1;
	public float stepTime = 1f;
	public int restartID = -1;

	public int id;
	
	private int steps;
	private modeFunction advanceID;

	void Awake () {
		Messenger<GameObject>.AddListener("Respawn", onRespawn);
		Messenger<int>.AddListener("ButtonActivated", onButtonActivated);
	}
	
	private void OnDestroy () {
		Messenger<GameObject>.RemoveListener("Respawn", onRespawn);
		Messenger<int>.RemoveListener("ButtonActivated", onButtonActivated);
	}

	void Start () {
		id = 0;
		// For startId 100 and endId 105 this gives 6 ids.
		steps = endId - startId + 1;
		// The coroutine waits stepTime before its first advanceID call, so assigning the delegate
		// after starting it still works.
		StartCoroutine(startSequence());
		if (mode == ControlSequence.Mode.Loop) {
			advanceID = loop;
		} else if (mode == ControlSequence.Mode.PingPong) {
			advanceID = pingpong;
		} else {
			advanceID = clamp;
		}
	}
	
	private void onRespawn (GameObject go) {
		StopAllCoroutines();
			id = 0;
			StartCoroutine(startSequence());
	}
	
	private void onButtonActivated (int id) {
		if (restartID == id) {
			StopAllCoroutines();
			this.id = 0;
			StartCoroutine(startSequence());
		}
	}

	/// <summary>
	/// Cycles 0 to steps - 1, so with 6 steps the broadcasts run 100 to 105 and then 100 again.
	/// </summary>
	private int loop () {
		id++;
		id %= steps;
		return id;
	}
	
	private int pingpong () {
		id++;
		id %= steps * 2;
		int half = id / steps;
		bool forward = half % 2 == 0;
		int offset = id % steps;
		// Example: id 8 with steps 6 is on an odd half, so this returns 6 - 1 - 2 = 3.
		return forward ? offset : steps - 1 - offset;
	}
	
	/// <summary>
	/// Stopping the coroutines once id reaches steps ends the sequence, so the last id broadcast is
	/// endId.
	/// </summary>
	private int clamp () {
		id++;
		if (id >= steps) {
			StopAllCoroutines();
		}
		return id;
	}
	
	private IEnumerator startSequence () {
		int action = 0;
		
		while (true) {
			yield return new WaitForSeconds(stepTime);
			Messenger<int>.Broadcast("ButtonActivated", action + startId);
			action = advanceID();
		}
	}
}
