using UnityEngine;

/// <summary>
/// The level's camera: follows the spawned ball, keeping the offset it had from the spawn point, and
/// shakes on a ShakeTrigger that asks for it.
/// </summary>
public class CameraFollow : MonoBehaviour {

	private Transform target;
	private Vector3 offset;
	private ShakeTrigger shake;
	private float shakeStartTime;

	void Awake () {
		Messenger<GameObject, Vector3>.AddListener("PlayerSpawned", onPlayerSpawned);
		Messenger<ShakeTrigger>.AddListener("ShakeTrigger", onShakeTrigger);
	}

	void OnDestroy () {
		Messenger<GameObject, Vector3>.RemoveListener("PlayerSpawned", onPlayerSpawned);
		Messenger<ShakeTrigger>.RemoveListener("ShakeTrigger", onShakeTrigger);
	}

	void onPlayerSpawned (GameObject ball, Vector3 spawnPoint) {
		target = ball.transform;
		offset = transform.position - spawnPoint;
	}

	void onShakeTrigger (ShakeTrigger trigger) {
		if (trigger.shakeCamera) {
			shake = trigger;
			shakeStartTime = Time.time;
		}
	}

	void LateUpdate () {
		if (target == null)
			return;
		Vector3 position = target.position + offset;
		if (shake != null) {
			// Shakes for as long as the amount curve lasts, as far and as fast as the curves give.
			float t = Time.time - shakeStartTime;
			Keyframe[] keys = shake.shakeAmount.keys;
			if (t > keys[keys.Length - 1].time) {
				shake = null;
			} else {
				float phase = t * shake.shakeSpeed.Evaluate(t);
				position += new Vector3(Mathf.Sin(phase), Mathf.Cos(phase * 1.3f), 0) * shake.shakeAmount.Evaluate(t);
			}
		}
		transform.position = position;
	}
}
