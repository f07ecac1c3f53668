/*
 * Animates two doors that start open. On a "ButtonActivated" message matching controlID they swing
 * shut over closeTime, stay closed for holdClosedTime, then swing open over openTime. Each door's
 * open rotation is its scene rotation turned 90° about its up axis. Each matching message starts
 * its own moveDoor coroutine, so a press during a cycle runs overlapping cycles.
 */
using UnityEngine;
using System.Collections;

public class TrapDoor : MonoBehaviour
{
	public int controlID;

	public Transform door1;
	public Transform door2;

	public float openTime;
	public float closeTime;
	public float holdClosedTime;

	Quaternion door1Closed;
	Quaternion door2Closed;

	Quaternion door1Open;
	Quaternion door2Open;

	Rigidbody rbDoor1;
	Rigidbody rbDoor2;

	void Awake()
	{
		Messenger<int>.AddListener("ButtonActivated", onButtonActivated);
	}

	void OnDestroy()
	{
		Messenger<int>.RemoveListener("ButtonActivated", onButtonActivated);
	}

	void Start()
	{
		rbDoor1 = door1.rigidbody;
		rbDoor2 = door2.rigidbody;

		door1Closed = door1.rotation;
		door2Closed = door2.rotation;

		// Multiplying on the left rotates about the world-space direction of door.up.
		door1Open = Quaternion.AngleAxis (90, door1.up) * door1Closed;
		door2Open = Quaternion.AngleAxis (90, door2.up) * door2Closed;

		door1.rotation = door1Open;
		door2.rotation = door2Open;
	}

	void onButtonActivated(int buttonID)
	{
		if (controlID == buttonID) {
			StartCoroutine(moveDoor ());
		}
	}

	IEnumerator moveDoor()
	{
		float phaseStartTime = Time.time;
		float fracJourney = 0;

		PlaySoundResult openSound = MasterAudio.PlaySound3DAtTransform("Trapdoor Close", transform);

		while(fracJourney < 1f)
		{
			// 0.5 s into a closeTime of 2 gives 0.25; the loop ends once this reaches 1, and Lerp
			// clamps anything above 1.
			fracJourney = (Time.time - phaseStartTime) / closeTime;
			rbDoor1.MoveRotation(Quaternion.Lerp(door1Open, door1Closed, fracJourney));
			rbDoor2.MoveRotation(Quaternion.Lerp(door2Open, door2Closed, fracJourney));
			// Steps run once per fixed update, since MoveRotation moves the rigidbody during
			// physics.
			yield return new WaitForFixedUpdate ();
		}

		// The returned result can be null when no sound played; the closing sound is cut off once
		// the doors are shut.
		if (openSound != null) {
			openSound.ActingVariation.Stop();
		}

		yield return new WaitForSeconds (holdClosedTime);

		phaseStartTime = Time.time;
		fracJourney = 0;

		MasterAudio.PlaySound3DAtTransformAndForget("Trapdoor Open", transform);
		while(fracJourney < 1f)
		{
			fracJourney = (Time.time - phaseStartTime) / openTime;
			rbDoor1.MoveRotation(Quaternion.Lerp(door1Closed, door1Open, fracJourney));
			rbDoor2.MoveRotation(Quaternion.Lerp(door2Closed, door2Open, fracJourney));
			yield return new WaitForFixedUpdate ();
		}

		yield return new WaitForSeconds (holdClosedTime);
	}
}
