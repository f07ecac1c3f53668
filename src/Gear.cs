/*
 * Adds sound to the inherited turning behaviour. Start plays a "Gear Turn" sound and keeps its
 * audio source, and Update ties that source's pitch and volume to the rotor's angular speed.
 * Update also plays a click whenever the rotor's z angle is near a multiple of 15 degrees.
 */
using UnityEngine;

public class Gear : Turn {

    private AudioSource turnSound;
    public bool playSound = true;
    	
	void Start () {
		base.Start();

		if (playSound) {
			// Start playing the gear sound
		    var result = MasterAudio.PlaySound3DAtTransform("Gear Turn", transform);
		    if (result != null)
		    {
		        turnSound = result.ActingVariation.audio;
		    }
		}
	}

	void Update () {

		if(playSound)
        {
            // Play sound on click
            if (rotor.transform.localEulerAngles.z % 15 < 0.1f)
            {
                MasterAudio.PlaySound3DAtTransformAndForget("Gear Click", transform);
            }

			// Modulate turn sound
		    if (turnSound != null)
            {
		        // A zero speed would divide by zero, so the sound is muted instead.
		        if (speed != 0)
                {
						// Angular speed 1 with speed 2 gives pitch 0.5 and volume 0.05.
						float factor = rotor.angularVelocity.magnitude/speed;
		                turnSound.pitch = factor;
						turnSound.volume = factor*0.1f;
		        }
                else
                {
		            turnSound.volume = 0;
		        }
		    }
        }

	}
}
