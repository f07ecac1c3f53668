/*
 * Drives a physics marble. Each physics step works out, from tracked ground contacts and downward
 * raycasts, whether the ball is on ground, snow trail or rail. When the ball is airborne or on a
 * rail, its rotation is set by hand from distance travelled. While player control is on, device
 * tilt becomes impulse and torque. Start attaches the visual marble and a SnowTrail that reads
 * onSnow and surfaceNormal. Messages pause, resume and hand over control, and DeathEffect is
 * broadcast on falling below zero height, touching a Respawn object or a hard impact.
 */
using UnityEngine;

using System.Collections.Generic;




public class RollBall : MonoBehaviour
{
	public GameObject	marblePrefab;
	public GameObject	trailPrefab;
	
	public float force=5;
	
	public Vector3 	tilt 				= Vector3.zero;
	public float 	maxVelocity			= 10;
	
	public bool 	onGround;
	public bool 	onSnow;
	public bool		onRail;
	
	public Vector3	surfaceNormal		= Vector3.zero;

	Vector3 	previousPosition;
	
	/// <summary>
	/// Circumference from the collider's x half-extent; FixedUpdate uses it to turn distance
	/// travelled into degrees of roll.
	/// </summary>
	float 		circ;
	/// <summary>
	/// Reciprocal of maxVelocity, set once in Start, so later changes to maxVelocity do not affect
	/// Move.
	/// </summary>
	float 		invMaxV;

	Rigidbody	rb;
	Transform	m_trans;
	Vector3		momentum			= Vector3.zero;
	Vector3		angularMomentum		= Vector3.zero;
	
	int trailLayer			= 2560;
	bool control;

	/// <summary>
	/// Four probe points 0.3 units out; FixedUpdate counts the ball as on snow only when trail lies
	/// under all four.
	/// </summary>
	List<Vector3>				offsetList			= new List<Vector3>
	{
		Vector3.left*.3f,
		Vector3.right*.3f,
		Vector3.forward*.3f,
		Vector3.back*.3f
	};

	/// <summary>
	/// Ground-tagged colliders currently touching, added and removed by the collision callbacks;
	/// FixedUpdate derives the surface flags from this list.
	/// </summary>
	public List<Collider>		collisions			= new List<Collider>();
	
	void Awake()
	{
		Messenger<GameObject,bool>.AddListener("PauseBall", onPauseBall);
		Messenger<bool>.AddListener("PlayerControl", onPlayerControl);
	}
	
	void OnDestroy()
	{
		Messenger<GameObject,bool>.RemoveListener("PauseBall", onPauseBall);
		Messenger<bool>.RemoveListener("PlayerControl", onPlayerControl);
	}

	void onPlayerControl(bool on)
	{
		control = on;
	}
	
	void Start()
	{
		rb = rigidbody;
		m_trans = transform;

		circ = 2*Mathf.PI*collider.bounds.extents.x;
		invMaxV = 1/maxVelocity;
	
		previousPosition= transform.position;

		
		GameObject prefab;
		if(marblePrefab!=null)
		{
			prefab = marblePrefab;
		}
		else
		{
			// With no prefab assigned, the marble is loaded by the saved selected-marble name; if
			// nothing loads, neither a visual ball nor a trail is created.
			prefab = Resources.Load<GameObject>(persistantDataManager.gameData.selectedMarble);
		}
		
		if (prefab != null)
		{
			//add visual ball
			GameObject marbleGO = (GameObject)Instantiate(prefab, transform.position, Random.rotation);
			marbleGO.transform.parent = transform;
			
			
			// A level's trail replaces the inspector trailPrefab.
			if(Singleton<LevelInfo>.Instance.trail!=null)
				trailPrefab = Singleton<LevelInfo>.Instance.trail;


			//add trail
			if(trailPrefab!=null)
			{
				GameObject trailGO = (GameObject)Instantiate (trailPrefab, Vector3.zero, Quaternion.identity);
				SnowTrail snow = trailGO.GetComponent<SnowTrail>();
				// The trail follows this ball by reading its flags and surface normal each step.
				snow.rBall = this;
			}
		}
	
		Messenger<GameObject>.Broadcast("RegisterSpawn", this.gameObject);
	}
	
	public void Move()
	{
		// Pausing makes the body kinematic, so no push is applied while paused or off the ground.
		if(onGround && !rb.isKinematic)
		{
			Vector3 tangent			= rb.velocity;
			
			// Speed damping: at speed 0 the factor is 1, and with maxVelocity 10 a speed of 5
			// gives 0.5. Beyond maxVelocity it turns negative. Only tilt pointing the same way as
			// the motion is scaled, so tilt against the motion keeps full strength.
			float percentX = (1-(invMaxV*Mathf.Abs(tangent.x)));
			float percentZ = (1-(invMaxV*Mathf.Abs(tangent.z)));
			
			if(tangent.x>0 && tilt.x>0)
				tilt.x*= percentX;
			else if(tangent.x<0 && tilt.x<0)
				tilt.x*= percentX;
			
			
			if(tangent.z>0 && tilt.z>0)
				tilt.z*= percentZ;
			else if(tangent.z<0 && tilt.z<0)
				tilt.z*= percentZ;
			
			
			Vector3 forceVec		= tilt*force*Time.deltaTime;
			
			
			rb.AddForce(forceVec, ForceMode.Impulse);
			
			
			// Turning tilt 90 degrees about Y gives the roll axis for that push, e.g. forward tilt
			// (0,0,1) becomes (1,0,0), spin about x that rolls the ball forward.
			Vector3 torqueVec		= Quaternion.Euler(0, 90, 0)*tilt;
			rb.AddTorque(torqueVec*force*Time.deltaTime, ForceMode.Force);
			
		}
	}
	
	
	void FixedUpdate()
	{
		// Flags are rebuilt from scratch each step from the contact list.
		onGround =	onSnow =	onRail = false;

		foreach(Collider col in collisions)
		{
			if(col.CompareTag("Ground"))
				onGround = true;
			
			if(col.gameObject.layer == LayerMask.NameToLayer("Trail") || col.gameObject.layer == LayerMask.NameToLayer("Trail No Impact"))
				onSnow = true;
			
			if(col.gameObject.layer == LayerMask.NameToLayer("Rail"))
				onRail = true;
		}
		
		if(trailPrefab!=null)
		{
			RaycastHit hit;
			// Short downward ray against trailLayer; a hit supplies the normal SnowTrail uses, and
			// a miss clears onSnow.
			if(Physics.Raycast(m_trans.position,Vector3.down, out hit, .5f, trailLayer))
			{
				surfaceNormal = hit.normal;
			}
			else
				onSnow = false;
			
			// If any of the four side probes finds no trail within 1 unit, onSnow is cleared, so
			// the ball is not on snow at a trail's edge.
			int count = 0;
			foreach(Vector3 offset in offsetList)
			{
				if(!Physics.Raycast(m_trans.position+offset, Vector3.down, 1f, trailLayer))
					count++;
			}
			if(count>0)
				onSnow = false;
		}
		
		if(!onGround || onRail)
		{
			if(!rb.isKinematic)
			{
				//rotate
	
				Vector3 dotV				= (m_trans.position - previousPosition);

				// Rotation follows travel: the displacement turned to its perpendicular axis,
				// divided by the circumference and multiplied by 360, gives degrees. E.g. moving
				// 0.5 along z with circ 1 gives (0.5,0,0)/1*360 = 180 degrees about x.
				dotV = new Vector3(dotV.z, 0, -dotV.x)/circ*360;
				
				rb.MoveRotation(Quaternion.Euler(dotV)*m_trans.rotation);
				rb.angularVelocity = dotV*Mathf.Deg2Rad;
				
			}
		}
		
		// Updated after the rotation step so the next step measures only its own travel.
		previousPosition = m_trans.position;
		
		if(control)
		{
			// Device acceleration x and y map to world x and z before Move applies them.
			tilt = new Vector3(Input.acceleration.x, 0, Input.acceleration.y);
			Move();
		}
		
		// Dropping below height zero counts as a death.
		if(m_trans.position.y<0)
		{
			Messenger<GameObject>.Broadcast("DeathEffect", this.gameObject);
		}
	}

	void onPauseBall(GameObject go, bool pause)
	{
		// Pause messages aimed at other objects are ignored.
		if(this.gameObject==go)
		{
			if(pause)
			{
				// Velocities are saved before the body goes kinematic and restored on resume, so
				// the ball continues with its motion; the saved values are then zeroed.
				momentum		= rb.velocity;
				angularMomentum	= rb.angularVelocity;
				rb.isKinematic = true;
			}
			else
			{
				rb.isKinematic = false;
				
				rb.angularVelocity	= angularMomentum;
				rb.velocity			= momentum;
				
				angularMomentum		= Vector3.zero;
				momentum			= Vector3.zero;
			}
		}
	}





	
	void	OnCollisionEnter(Collision col)
	{
		if(col.gameObject.CompareTag("Respawn"))
		{
			Messenger<GameObject>.Broadcast("DeathEffect", this.gameObject);
		}
		
		
		// Impact sounds play only when the ball arrives from the air; a SurfaceSound on the hit
		// object picks the sound group, otherwise Thud plays.
		if(!onGround && !onRail)
		{
			SurfaceSound surf = col.gameObject.GetComponent<SurfaceSound>();
			if(surf!=null)
			{
				MasterAudio.PlaySound(surf.soundGroup,1);
			}
			else
			{
				MasterAudio.PlaySound("Thud",1);
			}
		}
		
		
		if(!onGround || !onRail)
		{
			if(col.gameObject.layer != LayerMask.NameToLayer("No Impact") && 
			   col.gameObject.layer != LayerMask.NameToLayer("Trail No Impact"))
			{
				// Speed along the first contact normal: relative speed times the cosine between
				// normal and relative velocity. E.g. speed 12 head-on gives 12 and kills; the same
				// speed at 60 degrees gives 6 and the ball survives.
				float impactVelocity	= col.relativeVelocity.magnitude * Vector3.Dot(col.contacts[0].normal, col.relativeVelocity.normalized);
				if(impactVelocity>10)
				{
					Messenger<GameObject>.Broadcast("DeathEffect", this.gameObject);
				}
			}
		}


		// Only Ground-tagged contacts are tracked, so the Trail and Rail layer checks in
		// FixedUpdate only ever see colliders that are also tagged Ground.
		if(col.gameObject.CompareTag("Ground"))
			collisions.Add(col.collider);
	}
	
	
	void	OnCollisionExit(Collision col)
	{
		if(col.gameObject.CompareTag("Ground"))
			collisions.Remove(col.collider);
	}
	
}
