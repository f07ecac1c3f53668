/*
 * Plays a move sound while the body travels on Ground-tagged objects faster than moveMagnitude,
 * and fades it out over fadeMoveTime when it slows or leaves the ground. It also plays an impact
 * sound when a collision's relative speed exceeds impactMagnitude. FixedUpdate, doFade and
 * onRespawn share moving, fading and moveSoundResult, so a stop in one changes what the others do.
 */
using System.Collections;
using UnityEngine;

public class RigidbodySound : MonoBehaviour {

	private Transform m_trans;
	private Rigidbody rb;

	public string moveSound;
	public string impactSound;
	public float impactMagnitude = 10;
	public float moveMagnitude = .5f;
	public float fadeMoveTime = 1;

	/// <summary>
	/// True from when the move sound starts or resumes until speed drops or ground contact ends.
	/// </summary>
	private bool moving;
	private bool onGround; // we don't flag as moving unless we are on the ground
	
	/// <summary>
	/// Non-null while a move sound plays or fades; doFade and onRespawn clear it after stopping the
	/// sound, so the next movement starts a new one.
	/// </summary>
	private PlaySoundResult moveSoundResult;
	
	private bool fading;


	void Awake () {
		Messenger<GameObject>.AddListener("Respawn", onRespawn);
	}

	void OnDestroy () {
		Messenger<GameObject>.RemoveListener("Respawn", onRespawn);
	}

	// Use this for initialization
	void Start () {
		m_trans = transform;
		rb = rigidbody;
		
	}

	void FixedUpdate () {
		// only need to test moving if flag is false
		if(!moving && onGround){
			if(rb.velocity.magnitude > moveMagnitude){
				// If a fade is still running, the existing sound is reused: the fade is cancelled
				// and volume put back to full.
				if(moveSoundResult == null)
				{
					moveSoundResult = MasterAudio.PlaySound3DFollowTransform(moveSound, m_trans);
				}else{
					StopAllCoroutines();
					fading = false;
					moveSoundResult.ActingVariation.AdjustVolume(1);
				}

				moving = true;
			}
			return;
		}
		// With moveMagnitude 0.5, a speed of 0.3 on the ground, or any speed in the air, ends
		// movement and starts the fade.
		if(rb.velocity.magnitude < moveMagnitude || !onGround){
			moving = false;
			
			if(moveSoundResult != null && !fading)
			{
				StartCoroutine(doFade(fadeMoveTime));
			}
		}
	}

	void onRespawn(GameObject go)
	{
		if(Player.gameObject == go)
		{
			StopAllCoroutines();
			fading = false;
			
			if(moveSoundResult != null)
			{
				moveSoundResult.ActingVariation.AdjustVolume(1);
				moveSoundResult.ActingVariation.Stop();
			}
			
			moveSoundResult = null;
		}
	}
	
	IEnumerator doFade(float fadeTime)
	{
		fading = true;
		
		float startTime = Time.time;
		float endTime = startTime + fadeTime;
		
		for(;;)
		{
			float remainingTime = endTime - Time.time;
			// With fadeTime 1, after 0.25 s the factor is 0.75; Clamp01 gives 0 once the end time
			// is passed.
			float factor = Mathf.Clamp01(remainingTime/fadeTime);
			
			moveSoundResult.ActingVariation.AdjustVolume(factor);
			
			// Checked after the volume update, so the last pass sets volume 0 before the sound
			// stops.
			if(Time.time > endTime) break;

			yield return null;
		}
		
		fading = false;
		moveSoundResult.ActingVariation.Stop();
		moveSoundResult = null;
	}
	
	void OnCollisionEnter(Collision col)
	{
		// onGround follows the tag of the latest enter or stay contact; exit clears it only when
		// leaving a Ground object.
		onGround = (col.gameObject.CompareTag("Ground")) ? true : false;

		if(col.relativeVelocity.magnitude > impactMagnitude){
			MasterAudio.PlaySound3DAtTransform(impactSound, m_trans);
		}

	}
	
	void OnCollisionStay(Collision col)
	{
		onGround = (col.gameObject.CompareTag("Ground")) ? true : false;
	}
	
	void OnCollisionExit(Collision col)
	{
		onGround = (col.gameObject.CompareTag("Ground")) ? false : onGround;
	}
}
