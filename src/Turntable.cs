using UnityEngine;

public class Turntable : Turn 
{
	/// <summary>
	/// Tooth spacing in degrees: 360 / 18.947369 gives 19 teeth.
	/// </summary>
	private float teeth = 18.947369f;

	private AudioSource turnSound;

	void Start()
	{
		// Needed so the axis and start values are recorded.
		base.Start ();

		PlaySoundResult turnSoundResult = MasterAudio.PlaySound3DAtTransform ("Turntable", this.transform);
		
		if(turnSoundResult != null) {
			this.turnSound = turnSoundResult.ActingVariation.audio;
		}
	}

	// if we have a ball resting ontop of our turntable, rotate the ball following the turntables "linear" velocity
	[HideInInspector]
	public Rigidbody ballRB;

	void FixedUpdate ()
	{
		base.FixedUpdate ();
		if (ballRB != null) { // stick a ball to the turntables movments
			Vector3 p = ballRB.transform.position;
			// Samples the rotor velocity 0.45 below the ball centre and pushes the ball with it
			// every physics step.
			p.y-=0.45f;
			Vector3 rotVel = rotor.GetPointVelocity(p);
			ballRB.AddForce(rotVel);
		}
	}

	void Update()
	{
		float angle = rotor.transform.localEulerAngles.y;
		// Clicks while the angle is within 0.5 degrees past a tooth; this is checked every frame,
		// so one tooth can click over several frames.
		if ((angle % teeth) < 0.5f)
		{
			MasterAudio.PlaySound3DAtTransformAndForget("Gear Click", transform);
		}

		if (turnSound != null) {
			// Ratio of actual spin to target speed, 1 at target.
			float angVol =  rotor.angularVelocity.magnitude / speed;
			turnSound.pitch = angVol;
			turnSound.volume = angVol;
		}
	}

	void onButtonActivated(int id)
	{
		running = true;
	}
}
