using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Moves a cube between waypoints by tipping it 90 degrees over its leading bottom edge, one roll
/// at a time. A looping coroutine checks every waitTime plus moveTime whether the cube has reached
/// the next waypoint and advances the index if so. It then starts a roll toward the next waypoint
/// unless one is running. Touching a ball broadcasts a death effect, and a player respawn snaps the
/// cube back and restarts the loop.
/// </summary>
public class EvilCube : MonoBehaviour {
	
	public EvilCube.PathType pathType;
	public Interpolate.EaseType easeType;
	public float moveTime = 1f;
	public float waitTime = 2f;
	public List<Vector3> waypoints = new List<Vector3>();
	/// <summary>
	/// World-space bounds taken once in Start; their extents place the pivot edge for every roll.
	/// </summary>
	private Bounds bounds;
	private Transform m_trans;
	private Rigidbody rb;
	private Vector3 startPosition;
	private int waypointIndex;
	private bool moving;
	private Interpolate.Function ease;
	
	private delegate int indexMethod (int a);
	private indexMethod pathFunction;

	public enum PathType {
		PingPong,
		Loop
	}

	private void Awake () {
		Messenger<GameObject>.AddListener("Respawn", onRespawn);
	}
	
	/// <summary>
	/// Maps the ever-growing waypointIndex to a list index through the chosen path function; next
	/// does the same for index + 1.
	/// </summary>
	public int current {
		get {
			return pathFunction(waypointIndex);
		}
	}
	
	public int next {
		get {
			return pathFunction(waypointIndex + 1);
		}
	}

	private void Start () {
		m_trans = transform;
		rb = rigidbody;
		bounds = GetComponent<BoxCollider>().bounds;
		startPosition = m_trans.position;
		if (pathType == PathType.Loop) {
			pathFunction = loop;
		} else {
			pathFunction = pingpong;
		}
		ease = Interpolate.Ease(easeType);
		StartCoroutine(moveCube());
	}
	
	private void OnDestroy () {
		Messenger<GameObject>.RemoveListener("Respawn", onRespawn);
	}

	private int loop (int a) {
		return a%waypoints.Count;
	}
	
	/// <summary>
	/// Mathf.PingPong bounces between 0 and Count - 1; with 3 waypoints, indices 0, 1, 2, 3, 4 map
	/// to 0, 1, 2, 1, 0.
	/// </summary>
	private int pingpong (int a) {
		return (int)Mathf.PingPong(a, waypoints.Count - 1);
	}
	
	private IEnumerator moveCube () {
		
		while (true) {
			yield return new WaitForSeconds(waitTime + moveTime);
			if (waypoints.Count > 1) {
				if  (Vector3.Distance(m_trans.position, waypoints[next]) < 0.1f) {
					waypointIndex++;
				}
				Vector3 dir = waypoints[next] - waypoints[current];
				if (!moving)
					StartCoroutine(move(dir.normalized));
			}
		}
	}
	
	private IEnumerator move (Vector3 direction) {
		moving = true;
		yield return new WaitForFixedUpdate();
		float startTime = Time.time;
		float endTime = startTime + moveTime;
		Vector3 point = m_trans.position;
         
        // The pivot is the bottom edge on the side of travel; rotating the center 90 degrees about
        // it moves a cube with extents 0.5 one unit along the direction.
        Vector3 pivot = point + new Vector3(direction.x * bounds.extents.x, -bounds.extents.y, direction.z * bounds.extents.z);
		// Cross(up, direction) is horizontal and perpendicular to travel, so the rotation tips the
		// cube forward over that edge.
		Vector3 cross = Vector3.Cross(Vector3.up, direction);
		Quaternion initialRot = transform.rotation;
        while (true) {
            float remainingTime = endTime - Time.time;
			// Clamped, so the last step after endTime lands at exactly 90 degrees.
			float factor = Mathf.Clamp01(1f - remainingTime / moveTime);
			float easeFactor = ease(0f, 1f, factor, 1f);
            float angle = Mathf.Lerp(0f, 90f, easeFactor);
            Vector3 rotPoint = RotatePointAroundPivot(point, pivot, angle, cross);
			rb.MovePosition(rotPoint);
			rb.MoveRotation(Quaternion.AngleAxis(angle, cross) * initialRot);
            if (Time.time > endTime) {
				break;
			}
			yield return new WaitForFixedUpdate();
        }		
		MasterAudio.PlaySound3DAtVector3("Cube Move", m_trans.position, 1f, Mathf.Clamp(1f / moveTime, -3f, 3f));
		moving = false;
	}
     
    Vector3 RotatePointAroundPivot(Vector3 point, Vector3 pivot, float angle, Vector3 axis){
        Vector3 dir = point - pivot; // get point direction relative to pivot
        dir = Quaternion.AngleAxis(angle, axis) * dir; // rotate it
        point = dir + pivot; // calculate rotated point
        return point;
    }
	
	private void onRespawn (GameObject go) {
		if (Player.gameObject == go) {
			StopAllCoroutines();
			rb.MovePosition(startPosition);
			rb.MoveRotation(Quaternion.identity);
			waypointIndex = 0;
			moving = false;
			StartCoroutine(moveCube());
		}
	}
	
	private void OnCollisionEnter (Collision col) {
		if (col.gameObject.CompareTag("Ball")) {
			Messenger<GameObject>.Broadcast("DeathEffect", col.gameObject);
		}
	}
}
