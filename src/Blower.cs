using UnityEngine;

//handles what any blower in the game does
public class Blower : MonoBehaviour {
	
	//private reference to the transform
	private Transform m_trans;
	
	//the angle oscillates around
	private float startAngle;
	
	//length of the cylinder that encompasses the air flow
	private float length;
	
	//force the fan blows with
	public float force = 1.0f;
	
	//the direction the fan blows
	public Vector3 axis = Vector3.forward;
	
	//if the fan oscillates
	public bool oscillate = false;
	
	//speed of oscillation
	public float oscillationSpeed = 10.0f;
	
	//the range of oscillation
	public float oscillationAngle = 45.0f;
	
	//the mesh the rotates on the fan
	public Transform rotor;
	
	//the wind particle system (optional)
	public ParticleSystem windParticles;
	
	//factor for inceasing the number of particles related to the fan speed
	public float emissionFactor = 1.0f;

	void Start () {
		m_trans = transform;
		
		// The sway runs from startAngle to startAngle + oscillationAngle. With 45, that is 0 to 45
		// degrees past the start.
		startAngle = m_trans.rotation.eulerAngles.y;
		
		// A CapsuleCollider must be present; its height is taken as the length of the air column.
		length = GetComponent<CapsuleCollider>().height;
		
		// Set before force is scaled by 60, so particles use the inspector value. Lifetime is
		// length/force so they travel the column: length 5 and force 2 give 2.5 s.
		if(windParticles != null) {
			windParticles.emissionRate = force * force * emissionFactor;
			windParticles.startLifetime = length / force;
			windParticles.startSpeed = force;
		}
		
		//scale the force into the value used in the game
		force *= 60.0f;
	}
	
	void Update () {
		if(rotor != null) {
			//osulate if need be
			if(oscillate) {
				float angle = (oscillationAngle * 0.5f) + startAngle + Mathf.Sin(Time.time * oscillationSpeed) * (oscillationAngle * 0.5f);
				m_trans.rotation = Quaternion.Euler(new Vector3(0, angle, 0));
			}
			
			//spin the fan mesh
			rotor.Rotate(Vector3.forward, (force * 100.0f) * Time.deltaTime, Space.World);
		}
	}
	
	
	/// <summary>
	/// Called every physics step while the ball is inside. The push direction follows the fan's
	/// current rotation. The ball needs a Rigidbody.
	/// </summary>
	void OnTriggerStay (Collider col) {
		//apply the force on the object that has entered the trigger
		if(col.CompareTag("Ball"))
			col.rigidbody.AddForce(m_trans.rotation * (axis * force) * Time.deltaTime);
	}
}
