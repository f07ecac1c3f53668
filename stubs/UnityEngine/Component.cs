// Stand-in for UnityEngine's Component, Behaviour, MonoBehaviour and its coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Component : Object
	{
		[NonSerialized] internal GameObject owner;

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner.transform; } }
		public override string name { get { return owner.name; } set { owner.name = value; } }
		public string tag { get { return owner.tag; } set { owner.tag = value; } }

		public bool CompareTag (string value) { return owner.CompareTag(value); }

		public Component GetComponent (Type type) { return owner.GetComponent(type); }
		public T GetComponent<T> () where T : Component { return owner.GetComponent<T>(); }
		public T[] GetComponents<T> () where T : Component { return owner.GetComponents<T>(); }
		public T GetComponentInChildren<T> () where T : Component { return owner.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T> () where T : Component { return owner.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T> (bool includeInactive) where T : Component { return owner.GetComponentsInChildren<T>(includeInactive); }

		public void SendMessage (string methodName) { owner.SendMessage(methodName); }
		public void SendMessage (string methodName, SendMessageOptions options) { owner.SendMessage(methodName, options); }
		public void SendMessage (string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver) { owner.SendMessage(methodName, value, options); }

		public Rigidbody rigidbody { get { return owner.rigidbody; } }
		public Collider collider { get { return owner.collider; } }
		public Renderer renderer { get { return owner.renderer; } }
		public Animation animation { get { return owner.animation; } }
		public AudioSource audio { get { return owner.audio; } }
		public Camera camera { get { return owner.camera; } }
		public Light light { get { return owner.light; } }

		internal virtual void PhysicsStep (float dt) { }
		internal virtual void FrameStep (float dt) { }

		internal bool Live { get { return !destroyed && owner != null && owner.activeInHierarchy && !owner.isAsset; } }
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// A plain field here, so setting it calls no OnEnable or OnDisable, as Unity's enabled
		/// property does on a MonoBehaviour. A script that is disabled when it would awake never
		/// gets Awake, where Unity calls Awake even on disabled scripts.
		/// </summary>
		public bool enabled = true;
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal IEnumerator routine;
		internal MonoBehaviour owner;
		internal string methodName;
		internal bool done;
		internal object waitingFor;
		internal float resumeAt;
		internal readonly List<Coroutine> waiters = new List<Coroutine>();
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awoken, started;
		[NonSerialized] internal readonly List<Coroutine> coroutines = new List<Coroutine>();

		public Coroutine StartCoroutine (IEnumerator routine) { return Run(routine, null); }

		public Coroutine StartCoroutine (string methodName) { return StartCoroutine(methodName, null); }

		public Coroutine StartCoroutine (string methodName, object value)
		{
			MethodInfo m = Host.FindMethod(GetType(), methodName);
			if (m == null) {
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
			return Run(routine, methodName);
		}

		Coroutine Run (IEnumerator routine, string methodName)
		{
			if (!gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { routine = routine, owner = this, methodName = methodName };
			coroutines.Add(c);
			Host.Step(c);
			return c;
		}

		public void StopCoroutine (string methodName)
		{
			foreach (Coroutine c in coroutines.ToArray())
				if (c.methodName == methodName) Host.Stop(c);
		}

		public void StopAllCoroutines ()
		{
			foreach (Coroutine c in coroutines.ToArray()) Host.Stop(c);
		}

		public static void print (object message) { Debug.Log(message); }
	}
}
