// Stand-in for UnityEngine.GameObject: components, the hierarchy's active state, tags, layers and SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfValue = true;
		internal bool isAsset;
		internal bool keep;
		Transform ownTransform;

		public int layer;
		/// <summary>
		/// Any string is a tag here, where Unity throws on setting an undefined tag and logs an
		/// error when CompareTag is given one.
		/// </summary>
		public string tag = "Untagged";

		public GameObject () : this("New Game Object") { }

		public GameObject (string name) : this(name, true) { }

		public GameObject (string name, params Type[] types) : this(name, true)
		{
			foreach (Type t in types) AddComponent(t);
		}

		internal GameObject (string name, bool register)
		{
			this.name = name;
			ownTransform = new Transform();
			Attach(ownTransform);
			if (register) Host.Register(this);
		}

		internal void Attach (Component c)
		{
			c.owner = this;
			components.Add(c);
		}

		public Transform transform { get { return ownTransform; } }
		public GameObject gameObject { get { return this; } }

		public bool activeSelf { get { return activeSelfValue; } }

		public bool activeInHierarchy {
			get { return activeSelfValue && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		/// <summary>
		/// On first activation the host sends Awake, and on deactivation it stops coroutines. Unity
		/// also calls OnEnable and OnDisable, which this stub never calls.
		/// </summary>
		public void SetActive (bool value)
		{
			if (value == activeSelfValue) return;
			bool was = activeInHierarchy;
			activeSelfValue = value;
			if (was && !activeInHierarchy) Host.Deactivated(this);
			if (!was && activeInHierarchy && !isAsset) Host.AwakeTree(this);
		}

		public bool CompareTag (string value) { return tag == value; }

		public Component GetComponent (Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }

		public T GetComponent<T> () where T : Component { return (T)GetComponent(typeof(T)); }

		public Component GetComponent (string type) { return components.FirstOrDefault(c => c.GetType().Name == type); }

		public T[] GetComponents<T> () where T : Component { return components.OfType<T>().ToArray(); }

		public T GetComponentInChildren<T> () where T : Component { return GetComponentsInChildren<T>().FirstOrDefault(); }

		public T[] GetComponentsInChildren<T> () where T : Component { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T> (bool includeInactive) where T : Component
		{
			var found = new List<T>();
			Collect(this, found, includeInactive);
			return found.ToArray();
		}

		static void Collect<T> (GameObject go, List<T> found, bool includeInactive) where T : Component
		{
			if (!includeInactive && !go.activeInHierarchy) return;
			found.AddRange(go.components.OfType<T>());
			foreach (Transform child in go.transform)
				Collect(child.gameObject, found, includeInactive);
		}

		public T AddComponent<T> () where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent (Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type needed in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
					if (needed != null && GetComponent(needed) == null) AddComponent(needed);
			if (!isAsset) Host.Added(c);
			return c;
		}

		public void SendMessage (string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }

		public void SendMessage (string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		public void SendMessage (string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			// Every MonoBehaviour gets the message here even when the object is inactive, where
			// Unity sends no messages to inactive objects.
			foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList())
				received |= Host.Send(b, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Light light { get { return GetComponent<Light>(); } }
	}
}
