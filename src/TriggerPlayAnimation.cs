using UnityEngine;

/// <summary>
/// Plays this object's Animation when the ball enters; playOnlyOnce blocks later plays.
/// </summary>
public class TriggerPlayAnimation : MonoBehaviour 
{
	Animation anim;
	bool played;
	public bool playOnlyOnce = true;

	// Use this for initialization
	void Start () 
	{
		// store a reference to our animation component on the object we placed this class onto
		anim = this.gameObject.GetComponent<Animation>();
	}

	void OnTriggerEnter(Collider col) // if a game object has entered our collider, do the following...
	{
		if(col.CompareTag("Ball")) // ...and if the object is tagged as the "Ball"...
		{
			if(!playOnlyOnce || (playOnlyOnce && !played)) // ...and if we don't limit it to one play, or it has not played already
			{
				anim.Play(); // play the animation
				// Set even when playOnlyOnce is off, so switching it on later stops further plays.
				played = true;
			}
		}
	}
}
