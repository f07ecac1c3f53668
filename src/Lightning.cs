/*
 * Produces repeated lightning flashes. The light waits dark for a random time between minTime and
 * maxTime, then plays a sound. It fades out over half a second while its position jitters randomly
 * within flickerRange of its start on each axis.
 */
using System.Collections;
using UnityEngine;

public class Lightning : MonoBehaviour {

	private Light myLight;
	public float minTime;
	public float maxTime;
	public float flickerRange;

	private float nextFlash;

	private Vector3 basePos;

	void Start () {
		myLight = gameObject.GetComponent<Light>();
		// The coroutine runs only up to its first wait here, and basePos is read after that wait,
		// so setting basePos on the next line is in time.
		StartCoroutine(flash());
		basePos = gameObject.transform.position;
	}

	IEnumerator flash()
	{
		nextFlash = UnityEngine.Random.Range(minTime, maxTime);

		myLight.intensity = 0;
		yield return new WaitForSeconds(nextFlash);

		float phaseStartTime = Time.time;
		myLight.intensity = 8;
		MasterAudio.PlaySound("Lightning");
		while(myLight.intensity > 0){
			gameObject.transform.position = new Vector3(UnityEngine.Random.Range(basePos.x - flickerRange, basePos.x + flickerRange),
			                                            UnityEngine.Random.Range(basePos.y - flickerRange, basePos.y + flickerRange),
			                                            UnityEngine.Random.Range(basePos.z - flickerRange, basePos.z + flickerRange));
			// fracJourney reaches 1 after 0.5 s; at 0.25 s intensity is 1.5. Lerp clamps, so
			// intensity reaches 0 and ends the loop.
			float fracJourney = (Time.time - phaseStartTime)/0.5f;
			myLight.intensity = Mathf.Lerp(3, 0, fracJourney);

			yield return null;
		}

		// Starts a fresh cycle as this one ends, so flashes repeat for the object's lifetime.
		StartCoroutine(flash());
	}
}
