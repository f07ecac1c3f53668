using UnityEngine;
using System.Collections;

/// <summary>
/// Counts itself into Player.totalCollectables on Awake. On contact with the player it adds to
/// Player.collectables and shrinks into the ball, then hides its child renderers and collider. A
/// player respawn restores position, scale, visibility and the collider and takes the item back off
/// the count.
/// </summary>
public class Collectable : MonoBehaviour {
	
	public Interpolate.EaseType easeType;
	public float collectionTime = 1f;
	
	private Transform m_trans;
	private Interpolate.Function ease;
	private Transform ballTrans;
	/// <summary>
	/// Set at the start of Collect, so the item cannot be counted twice while it is still
	/// animating.
	/// </summary>
	private bool collected;
	private Vector3 startPosition;
	private Vector3 startScale;
	
	private void Awake () {
		Messenger<GameObject>.AddListener("Respawn", onRespawn);
		Player.totalCollectables++;
	}
	
	private void Start () {
		m_trans = transform;
		ease = Interpolate.Ease(easeType);
		startPosition = m_trans.position;
		startScale = m_trans.localScale;
	}
	
	private void OnDestroy () {
		Messenger<GameObject>.RemoveListener("Respawn", onRespawn);
	}

	private void onRespawn (GameObject go) {
		if (Player.gameObject == go && collected) {
			StopAllCoroutines();
			m_trans.position = startPosition;
			m_trans.localScale = startScale;
			foreach (Transform child in m_trans) {
				child.renderer.enabled = true;
			}
			collider.enabled = true;
			Player.collectables--;
			collected = false;
			MasterAudio.StopAllOfSound("Collect");
		}
	}
	
	private void OnTriggerEnter (Collider col) {
		if (col.gameObject == Player.gameObject && !collected) {
			ballTrans = col.transform;
			Player.collectables++;
			StartCoroutine(Collect());
		}
	}
	
	private IEnumerator Collect () {
		collected = true;
		float startTime = Time.time;
		float endTime = startTime + collectionTime;
		Vector3 pos = m_trans.position;
		MasterAudio.PlaySound("Collect");
		while (true) {
			float remainingTime = endTime - Time.time;
			// Example: with collectionTime 1 and 0.25 s elapsed, remainingTime is 0.75 and factor is
			// 0.25.
			float factor = Mathf.Clamp01(1f - remainingTime / collectionTime);
			float easeFactor = ease(0f, 1f, factor, 1f);
			// Scale runs from unit scale to zero, and the target is the ball's current position
			// each frame, so the item chases the ball.
			m_trans.localScale = Vector3.Lerp(Vector3.one, Vector3.zero, easeFactor);
			m_trans.position = Vector3.Lerp(pos, ballTrans.position, easeFactor);
			if (Time.time > endTime) {
				break;
			}
			yield return null;
		}
		foreach (Transform child in m_trans) {
			child.renderer.enabled = false;
		}
		collider.enabled = false;
	}
}
