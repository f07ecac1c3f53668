// Stand-in for UnityEngine's physics: bodies that move by their velocities, colliders with bounds,
// collisions as the host delivers them, and raycasts against the colliders. It detects no contacts itself.
using System;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

	public class Rigidbody : Component
	{
		Vector3 v, w;
		// Setting a velocity wakes the body, as in Unity.
		public Vector3 velocity { get { return v; } set { v = value; sleeping = false; } }
		public Vector3 angularVelocity { get { return w; } set { w = value; sleeping = false; } }
		public float mass = 1f;
		public float drag;
		public float angularDrag = 0.05f;
		public bool useGravity = true;
		public bool isKinematic;
		public float maxAngularVelocity = 7f;
		public Vector3 centerOfMass;
		bool sleeping;

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		public Vector3 worldCenterOfMass { get { return transform.TransformPoint(centerOfMass); } }

		public void AddForce (Vector3 force) { AddForce(force, ForceMode.Force); }

		public void AddForce (Vector3 force, ForceMode mode)
		{
			if (isKinematic) return;
			// Unity stores the force and applies it at the next physics step. This stub changes
			// velocity at once, so the new velocity can be read straight after the call.
			velocity += Change(force, mode);
		}

		public void AddTorque (Vector3 torque) { AddTorque(torque, ForceMode.Force); }

		public void AddTorque (Vector3 torque, ForceMode mode)
		{
			if (isKinematic) return;
			angularVelocity = Vector3.ClampMagnitude(angularVelocity + Change(torque, mode), maxAngularVelocity);
		}

		public void AddRelativeTorque (Vector3 torque, ForceMode mode = ForceMode.Force) { AddTorque(transform.rotation * torque, mode); }

		Vector3 Change (Vector3 v, ForceMode mode)
		{
			switch (mode) {
				case ForceMode.Force: return v / mass * Time.fixedDeltaTime;
				case ForceMode.Acceleration: return v * Time.fixedDeltaTime;
				case ForceMode.Impulse: return v / mass;
				default: return v;
			}
		}

		// A kinematic body moved to a target reports the move as its velocity until the end of the physics step.
		public void MovePosition (Vector3 target)
		{
			// Unity moves the body during the next physics step. This stub sets the position at
			// once.
			if (isKinematic) v = (target - transform.position) / Time.fixedDeltaTime;
			transform.position = target;
		}
		public void MoveRotation (Quaternion target) { transform.rotation = target; }

		public Vector3 GetPointVelocity (Vector3 worldPoint) { return velocity + Vector3.Cross(angularVelocity, worldPoint - worldCenterOfMass); }

		public bool IsSleeping () { return sleeping; }
		public void WakeUp () { sleeping = false; }
		public void Sleep () { sleeping = true; }

		internal override void PhysicsStep (float dt)
		{
			if (isKinematic) v = Vector3.zero;
			if (isKinematic || sleeping) return;
			if (useGravity) velocity += Physics.gravity * dt;
			velocity *= Mathf.Clamp01(1f - drag * dt);
			angularVelocity *= Mathf.Clamp01(1f - angularDrag * dt);
			transform.position += velocity * dt;
			float turn = angularVelocity.magnitude * dt * Mathf.Rad2Deg;
			if (turn > 0f) transform.rotation = Quaternion.AngleAxis(turn, angularVelocity) * transform.rotation;
			if (velocity.sqrMagnitude < 1e-6f && angularVelocity.sqrMagnitude < 1e-6f) sleeping = true;
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		/// <summary>
		/// Unity also finds a Rigidbody on a parent object. This stub looks only on the collider's
		/// own object.
		/// </summary>
		public Rigidbody attachedRigidbody { get { return gameObject.GetComponent<Rigidbody>(); } }

		/// <summary>The world box around the collider.</summary>
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		internal static Bounds Box (Transform t, Vector3 center, Vector3 size)
		{
			var b = new Bounds(t.TransformPoint(center), Vector3.zero);
			for (int i = 0; i < 8; i++)
				b.Encapsulate(t.TransformPoint(center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1))));
			return b;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		public override Bounds bounds { get { return Box(transform, center, size); } }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public override Bounds bounds { get { return Box(transform, center, Vector3.one * radius * 2f); } }
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2f;
		public int direction = 1;
		/// <summary>
		/// In Unity, direction lays the capsule's height along X, Y or Z. This stub ignores
		/// direction and always uses the local Y axis.
		/// </summary>
		public override Bounds bounds { get { return Box(transform, center, new Vector3(radius * 2f, height, radius * 2f)); } }
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;
		public bool convex;
		public override Bounds bounds { get { return sharedMesh == null ? base.bounds : Box(transform, sharedMesh.bounds.center, sharedMesh.bounds.size); } }
	}

	public struct ContactPoint
	{
		public Vector3 point;
		public Vector3 normal;
		public Collider thisCollider;
		public Collider otherCollider;
	}

	public class Collision
	{
		public GameObject gameObject;
		public Collider collider;
		public Rigidbody rigidbody;
		public Transform transform;
		public Vector3 relativeVelocity;
		public ContactPoint[] contacts;

		internal static Collision Make (GameObject self, GameObject other, Vector3 relativeVelocity, Vector3 normal)
		{
			Collider otherCollider = other.GetComponent<Collider>();
			return new Collision {
				gameObject = other, collider = otherCollider, rigidbody = other.GetComponent<Rigidbody>(), transform = other.transform,
				relativeVelocity = relativeVelocity,
				contacts = new[] { new ContactPoint { point = self.transform.position, normal = normal, thisCollider = self.GetComponent<Collider>(), otherCollider = otherCollider } }
			};
		}
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
		public const int DefaultRaycastLayers = ~(1 << 2);

		public static bool Raycast (Vector3 origin, Vector3 direction, float distance, int layerMask)
		{
			RaycastHit hit;
			return Raycast(origin, direction, out hit, distance, layerMask);
		}

		/// <summary>Casts against the world boxes of the enabled colliders on the masked layers; the nearest hit wins.</summary>
		public static bool Raycast (Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = default(RaycastHit);
			Vector3 dir = direction.normalized;
			bool found = false;
			foreach (Collider c in Object.FindObjectsOfType<Collider>().Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0)) {
				Bounds b = c.bounds;
				float near = 0f, far = distance;
				int axis = -1;
				float sign = 0f;
				bool miss = false;
				for (int i = 0; i < 3 && !miss; i++) {
					if (Mathf.Abs(dir[i]) < 1e-8f) {
						miss = origin[i] < b.min[i] || origin[i] > b.max[i];
						continue;
					}
					float t1 = (b.min[i] - origin[i]) / dir[i], t2 = (b.max[i] - origin[i]) / dir[i];
					float enter = Mathf.Min(t1, t2), exit = Mathf.Max(t1, t2);
					if (enter > near) {
						near = enter;
						axis = i;
						sign = -Mathf.Sign(dir[i]);
					}
					far = Mathf.Min(far, exit);
					miss = near > far;
				}
				// Unity's raycast skips colliders that contain the ray's origin. This stub reports
				// them as hits at distance 0, with the normal set against the ray.
				if (miss || (found && near >= hitInfo.distance)) continue;
				Vector3 normal = Vector3.zero;
				if (axis >= 0) normal[axis] = sign;
				else normal = -dir;
				hitInfo = new RaycastHit { point = origin + dir * near, normal = normal, distance = near, collider = c };
				found = true;
			}
			return found;
		}
	}

	public class Joint : Component
	{
		public Rigidbody connectedBody;
		public Vector3 anchor;
		public Vector3 axis = Vector3.right;
	}

	/// <summary>The hinge's angle follows the body's turn about the hinge's axis from where it started.</summary>
	public class HingeJoint : Joint
	{
		[NonSerialized] Quaternion start;
		[NonSerialized] bool started;

		public float angle {
			get {
				if (!started) return 0f;
				Quaternion turn = transform.rotation * Quaternion.Inverse(start);
				Vector3 worldAxis = start * axis.normalized;
				float w = Mathf.Clamp(turn.w, -1f, 1f);
				float degrees = 2f * Mathf.Acos(Mathf.Abs(w)) * Mathf.Rad2Deg;
				float along = Vector3.Dot(new Vector3(turn.x, turn.y, turn.z), worldAxis) * Mathf.Sign(w);
				return along < 0 ? -degrees : degrees;
			}
		}

		internal override void PhysicsStep (float dt)
		{
			if (!started) {
				start = transform.rotation;
				started = true;
			}
		}
	}
}
