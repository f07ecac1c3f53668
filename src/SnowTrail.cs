/*
 * Keeps a trail and particle emitter at the ball while its RollBall reports snow, facing opposite
 * the velocity, with emission growing with speed and the trail aligned to the surface normal; off
 * snow, both stop. Start needs rBall set, which RollBall does right after instantiating this,
 * before Start runs.
 */
using UnityEngine;

public class SnowTrail : MonoBehaviour
{
	public RollBall			rBall;
	public ParticleSystem	particles;
	public PigeonCoopToolkit.Effects.Trails.Trail	trail;
	
	public float 	emissionFactor	= 5;
	
	Transform		m_trans;
	Rigidbody		ballRB;
	
	void Awake()
	{
		Messenger<GameObject>.AddListener("Respawn", onRespawn);
	}
	
	void OnDestroy()
	{
		Messenger<GameObject>.RemoveListener("Respawn", onRespawn);
	}

	
	void Start()
	{
		if(particles != null)
		{
			// The emitter starts playing at zero rate; FixedUpdate changes only the rate.
			particles.emissionRate = 0;
			particles.Play();
		}
		m_trans = transform;
		ballRB = rBall.rigidbody;
	}
	
	void FixedUpdate()
	{
		if(rBall.onSnow)
		{
			Vector3 vel = ballRB.velocity;
			
			m_trans.position = rBall.transform.position;
			
			// A zero velocity has no direction, so rotation and emission keep their previous
			// values.
			if(vel!=Vector3.zero)
			{
				m_trans.rotation = Quaternion.LookRotation(-vel.normalized);
				if(particles!=null)
					particles.emissionRate = vel.magnitude*emissionFactor;
				if(trail!=null)
				{
					trail.TrailData.ForwardOverride = trail.transform.InverseTransformDirection(rBall.surfaceNormal);
					trail.Emit = true;
				}
			}
		}
		else
		{
			if(particles!=null)
				particles.emissionRate = 0;
			if(trail!=null)
				trail.Emit = false;
		}
	}
	
	
	
	void onRespawn(GameObject go)
	{
		// Only a respawn of the player object clears the trail.
		if(Player.gameObject==go)
		{
			if(trail!=null)
				trail.ClearSystem(false);
		}
	}
}
