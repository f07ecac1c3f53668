/*
 * Swings a barrel from its start angle to a firing angle when a ball enters the trigger, launches
 * the ball with an impulse along the barrel, then swings back. The moving flag blocks new
 * activations until the return swing ends. A player respawn snaps the barrel back, stops the
 * coroutine and clears the flag.
 */
using UnityEngine;
using System.Collections;

public class Cannon : MonoBehaviour {

	public GameObject barrel;

	public ParticleSystem fire;
	public ParticleSystem ring;
	
	public float angle = -45f;
	public float power = 20f;
	public float moveTime = 5f;
	public float waitTime = 1f;
	public Vector3 axis = Vector3.right;
	
	private GameObject ball;
	private bool moving;
	/// <summary>
	/// Read once in Start from the barrel's world Euler x angle; both swings and the respawn reset
	/// use it.
	/// </summary>
	private float startAngle;
	
	private void Awake () {
		Messenger<GameObject>.AddListener("Respawn", onRespawn);
	}
	
	private void OnDestroy () {
		Messenger<GameObject>.RemoveListener("Respawn", onRespawn);
	}
	
	private void Start () {
		startAngle = barrel.transform.rotation.eulerAngles.x;
	}
	
	private void onRespawn (GameObject go) {
		if (Player.gameObject == go) {
			barrel.transform.localRotation = Quaternion.AngleAxis(startAngle, axis);
			StopAllCoroutines();
			moving = false;
		}
	}
	
	private void OnTriggerEnter (Collider col) {
		// Trigger colliders on the ball are ignored, so only its solid collider fires the cannon.
		if (col.CompareTag("Ball") && !moving && !col.isTrigger) {
			ball = col.gameObject;
			StartCoroutine(ActivateCannon());
		}
	}
	
	private IEnumerator ActivateCannon () {
		moving = true;
		float startTime = Time.time;
		float factor = 0f;
		MasterAudio.PlaySound3DAtTransform("Cannon Move", transform);
		bool fade = false;
		while (true) {
			// Mathf.Lerp clamps the factor, so a late frame cannot swing past angle. With moveTime
			// 5 the factor passes 0.9 after 4.5 s, and the move sound fades over the last 0.5 s.
			factor = (Time.time - startTime) / moveTime;
			
			float ang = Mathf.Lerp(startAngle, angle, factor);
			barrel.transform.localRotation = Quaternion.AngleAxis(ang, axis);
			if (factor > 0.9f && !fade) {
				MasterAudio.FadeOutSoundGroupOfTransform(transform, "Cannon Move", moveTime * 0.1f);
				fade = true;
			}
			if (factor >= 1) {
				break;
			}
			yield return null;
		}
		ball.rigidbody.AddForce(barrel.transform.forward * power, ForceMode.Impulse);
		fire.Play();
		ring.Play();
		MasterAudio.PlaySound ("Cannon Fire");
		
		yield return new WaitForSeconds(waitTime);
		MasterAudio.PlaySound3DAtTransform("Cannon Move", transform);
		fade = false;
		startTime = Time.time;
		while (true) {
			factor = (Time.time - startTime) / moveTime;
			
			float ang = Mathf.Lerp(angle, startAngle, factor);
			barrel.transform.localRotation = Quaternion.AngleAxis(ang, axis);
			if (factor > 0.9f && !fade) {
				MasterAudio.FadeOutSoundGroupOfTransform(transform, "Cannon Move", moveTime * 0.1f);
				fade = true;
			}
			if (factor >= 1) {
				break;
			}
			yield return null;
		}
		moving = false;
	}
}
