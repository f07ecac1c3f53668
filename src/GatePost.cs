using UnityEngine;
using System.Collections;

/// <summary>
/// Drives a gate's mid and top parts between raised and lowered positions with rigidbody
/// MovePosition. moveGate runs one down, hold, up, hold cycle and repeats while repeat is set. A
/// matching button starts a cycle when idle; during a repeating run it ends the repetition and
/// queues a one-way gateDown or gateUp, by name, to follow. A player respawn restores the starting
/// pose and settings.
/// </summary>
public class GatePost : MonoBehaviour {
	
	public int controlID;
	public bool startDown;
	public bool activateOnStart;
	public bool repeat;
	public Transform gateMid;
	public Transform gateTop;
	public float downTime = 1f;
	public float upTime = 1f;
	public float holdDownFor = 1f;
	public float holdUpFor = 1f;
	
	private bool moving;
	private float phaseStartTime;
	/// <summary>
	/// Offsets in the post's local space until Start converts all four to world points with
	/// TransformPoint.
	/// </summary>
	private Vector3 gateMidDownPos = new Vector3(0, -0.7f, 0);
	private Vector3 gateTopDownPos = new Vector3(0, -1.3f, 0);
	private Vector3 gateMidUpPos = new Vector3(0, 0, 0);
	private Vector3 gateTopUpPos = new Vector3(0, 0, 0);
	private Rigidbody gateMidRB;
	private Rigidbody gateTopRB;
	private string runWhenMoved = string.Empty;
	/// <summary>
	/// Keeps the configured repeat value, since button presses clear repeat while a cycle runs.
	/// </summary>
	private bool startRepeat;
	private PlaySoundResult loopSound;

	private void Awake () {
		Messenger<int>.AddListener("ButtonActivated", onButtonActivated);
		Messenger<int>.AddListener("ButtonDeactivated", onButtonDeactivated);
		Messenger<GameObject>.AddListener("Respawn", onRespawn);
	}

	private void Start () {
		gateTopRB = gateTop.rigidbody;
		gateMidRB = gateMid.rigidbody;
		gateMidDownPos = transform.TransformPoint(gateMidDownPos);
		gateTopDownPos = transform.TransformPoint(gateTopDownPos);
		gateMidUpPos = transform.TransformPoint(gateMidUpPos);
		gateTopUpPos = transform.TransformPoint(gateTopUpPos);
		
		if (activateOnStart) {
			StartCoroutine(moveGate());
		}
		if (startDown) {
			gateMidRB.MovePosition(gateMidDownPos);
			gateTopRB.MovePosition(gateTopDownPos);
		}
		
		startRepeat = repeat;
	}
	
	private void OnDestroy () {
		Messenger<int>.RemoveListener("ButtonActivated", onButtonActivated);
		Messenger<int>.RemoveListener("ButtonDeactivated", onButtonDeactivated);
		Messenger<GameObject>.RemoveListener("Respawn", onRespawn);
	}
	
	private void onRespawn (GameObject go) {
		if (Player.gameObject == go) {
			StopAllCoroutines();
			moving = false;
			repeat = startRepeat;
			if (startDown) {
				gateMidRB.MovePosition(gateMidDownPos);
				gateTopRB.MovePosition(gateTopDownPos);
			} else {
				gateMidRB.MovePosition(gateMidUpPos);
				gateTopRB.MovePosition(gateTopUpPos);
			}
			if (activateOnStart) {
				StartCoroutine(moveGate());
			}
		}
	}
	
	private void onButtonActivated (int buttonID) {
		if (controlID == buttonID) {
			// Clearing repeat lets the running cycle finish its pass; the queued coroutine then
			// drives the gate to the pose chosen by startDown.
			if (moving && repeat) {
				repeat = false;
				if (startDown) {
					runWhenMoved = "gateDown";
				} else {
					runWhenMoved = "gateUp";
				}
			}
			if (!moving) {
				repeat = startRepeat;
				StartCoroutine(moveGate());
			}
		}
	}
	
	private void onButtonDeactivated (int buttonID) {
		
	}

	private IEnumerator moveGate () {
		moving = true;
		bool run = true;
		while (run) {
			// Read at the top of each pass, so clearing repeat mid-pass ends the loop only after
			// this pass completes.
			run = repeat;
			yield return new WaitForFixedUpdate();
			// The start sound plays only when the part actually has to move; its SoundFinished
			// handler then starts the loop sound.
			if (gateMid.position != gateMidDownPos) {
				MasterAudio.PlaySound3DAtTransform("Gate Start", transform).ActingVariation.SoundFinished += ActingVariation_SoundFinished;
			}
			phaseStartTime = Time.time;
			// Unity's Vector3 comparison is approximate and Lerp clamps the fraction, so the loop
			// ends once the fraction reaches 1. With downTime 1, after 0.25 s the mid part is a
			// quarter of the way, 0.175 local units below its raised spot.
			while (gateMid.position != gateMidDownPos) { 
				float fracJourney = (Time.time - phaseStartTime) / downTime;
				gateMidRB.MovePosition(Vector3.Lerp(gateMidUpPos, gateMidDownPos, fracJourney));
				gateTopRB.MovePosition(Vector3.Lerp(gateTopUpPos, gateTopDownPos, fracJourney));
				yield return new WaitForFixedUpdate();
			}
			MasterAudio.PlaySound3DAtTransformAndForget("Gate Stop", transform);
			// Stops the loop sound started by the start sound's callback, if there is one.
			if (loopSound != null) {
				loopSound.ActingVariation.Stop(false);
			}
			yield return new WaitForSeconds(holdDownFor);
			
			if (gateMid.position != gateMidUpPos) {
				MasterAudio.PlaySound3DAtTransform("Gate Start", transform).ActingVariation.SoundFinished += ActingVariation_SoundFinished;
			}
			phaseStartTime = Time.time;
			while (gateMid.position != gateMidUpPos) { 
				float fracJourney = (Time.time - phaseStartTime) / upTime;
				gateMidRB.MovePosition(Vector3.Lerp(gateMidDownPos, gateMidUpPos, fracJourney));
				gateTopRB.MovePosition(Vector3.Lerp(gateTopDownPos, gateTopUpPos, fracJourney));
				yield return new WaitForFixedUpdate();
			}
			MasterAudio.PlaySound3DAtTransformAndForget("Gate Stop", transform);
			if (loopSound != null) {
				loopSound.ActingVariation.Stop(false);
			}
			yield return new WaitForSeconds(holdUpFor);
		}
		moving = false;
		if (runWhenMoved != string.Empty) {
			// Starts the queued gateUp or gateDown by method name.
			StartCoroutine(runWhenMoved);
		}
	}
	
	private void ActingVariation_SoundFinished ()
	{
		loopSound = MasterAudio.PlaySound3DAtTransform("Gate Loop", transform, 1f, null, 0f, null, false, false);
	}
	
	/// <summary>
	/// A one-way raise used as a queued follow-up. It sets moving while it runs, so a button press
	/// cannot start a cycle at the same time.
	/// </summary>
	private IEnumerator gateUp () {
		moving = true;
		yield return new WaitForFixedUpdate();
		phaseStartTime = Time.time;
		while (gateMid.position != gateMidUpPos) { 
			float fracJourney = (Time.time - phaseStartTime) / upTime;
			gateMidRB.MovePosition(Vector3.Lerp(gateMidDownPos, gateMidUpPos, fracJourney));
			gateTopRB.MovePosition(Vector3.Lerp(gateTopDownPos, gateTopUpPos, fracJourney));
			yield return new WaitForFixedUpdate();
		}
		moving = false;
	}
	
	private IEnumerator gateDown () {
		moving = true;
		yield return new WaitForFixedUpdate();
		phaseStartTime = Time.time;
		while (gateMid.position != gateMidDownPos) { 
			float fracJourney = (Time.time - phaseStartTime) / downTime;
			gateMidRB.MovePosition(Vector3.Lerp(gateMidUpPos, gateMidDownPos, fracJourney));
			gateTopRB.MovePosition(Vector3.Lerp(gateTopUpPos, gateTopDownPos, fracJourney));
			yield return new WaitForFixedUpdate();
		}
		moving = false;
	}
}
