// The host's part: what the Unity player does around the game's scripts. It keeps the scene, loads the
// levels that the host registers, makes assets (prefabs outside the scene), runs frames in Unity's order,
// sets what the input reads, and delivers the contacts that physics would find.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum ContactPhase { Enter, Stay, Exit }

	public static class Host
	{
		static readonly List<GameObject> scene = new List<GameObject>();
		static readonly Dictionary<int, KeyValuePair<string, Action>> levels = new Dictionary<int, KeyValuePair<string, Action>>();
		static readonly List<KeyValuePair<Object, float>> toDestroy = new List<KeyValuePair<Object, float>>();
		static readonly List<Coroutine> waitingFrame = new List<Coroutine>(), waitingFixed = new List<Coroutine>();
		static readonly List<Component> toAwake = new List<Component>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static int building;
		static int levelToLoad = -1;

		public static readonly List<string> log = new List<string>();

		/// <summary>Registers a level of the build: its index, its name and what builds its objects.</summary>
		public static void AddLevel (int index, string name, Action build)
		{
			levels[index] = new KeyValuePair<string, Action>(name, build);
		}

		/// <summary>Ends everything: every object goes (kept ones too), the levels, the clock, the input and the log.</summary>
		public static void Reset ()
		{
			foreach (GameObject go in scene.ToArray())
				if (go.transform.parent == null) DestroyNow(go);
			scene.Clear();
			toDestroy.Clear();
			waitingFrame.Clear();
			waitingFixed.Clear();
			levels.Clear();
			levelToLoad = -1;
			Application.loadedLevel = -1;
			Application.loadedLevelName = string.Empty;
			Time.frameCount = 0;
			Input.Clear();
			log.Clear();
		}

		/// <summary>Loads a registered level at once, as the player does at its start.</summary>
		public static void Start (int level)
		{
			levelToLoad = level;
			LoadPending();
		}

		/// <summary>Builds objects as a scene loads them: their scripts get Awake once all of them are built.</summary>
		public static void Build (Action build)
		{
			building++;
			try {
				build();
			} finally {
				building--;
			}
			if (building == 0) {
				Component[] pending = toAwake.ToArray();
				toAwake.Clear();
				foreach (Component c in pending) Awake(c);
			}
		}

		/// <summary>Makes an asset: a prefab object outside the scene, that only Instantiate brings in.</summary>
		public static GameObject Asset (string name)
		{
			return new GameObject(name, false) { isAsset = true };
		}

		/// <summary>Makes an animation clip of the given length.</summary>
		public static AnimationClip Clip (string name, float length) { return new AnimationClip { name = name, length = length }; }

		public static void Frames (int count)
		{
			for (int i = 0; i < count; i++) Frame();
		}

		/// <summary>Runs frames until the condition holds, at most maxFrames; tells whether it held.</summary>
		public static bool RunUntil (Func<bool> condition, int maxFrames = 10000)
		{
			for (int i = 0; i < maxFrames; i++) {
				if (condition()) return true;
				Frame();
			}
			return condition();
		}

		/// <summary>One frame, one fixed step, in Unity's order.</summary>
		public static void Frame ()
		{
			Time.frameCount++;
			StartNew();
			foreach (MonoBehaviour b in Behaviours()) Call(b, "FixedUpdate");
			foreach (Component c in SceneComponents().ToArray())
				if (c.Live) c.PhysicsStep(Time.fixedDeltaTime);
			Resume(waitingFixed);
			StartNew();
			foreach (MonoBehaviour b in Behaviours()) Call(b, "Update");
			Resume(waitingFrame);
			foreach (Component c in SceneComponents().ToArray())
				if (c.Live) c.FrameStep(Time.deltaTime);
			StartNew();
			foreach (MonoBehaviour b in Behaviours()) Call(b, "LateUpdate");
			foreach (var pair in toDestroy.ToArray())
				if (pair.Value <= Time.time + 1e-5f) {
					toDestroy.Remove(pair);
					DestroyNow(pair.Key);
				}
			Input.EndFrame();
			LoadPending();
		}

		/// <summary>Starts the scripts that have not started yet, so that each starts before its first update;
		/// a script made inside a Start is started in the same pass.</summary>
		static void StartNew ()
		{
			for (bool more = true; more;) {
				more = false;
				foreach (MonoBehaviour b in Behaviours())
					if (!b.started && b.awoken && b.Live && b.enabled) {
						b.started = more = true;
						Call(b, "Start");
					}
			}
		}

		/// <summary>Sends OnClick to the clicked object's scripts, as NGUI does.</summary>
		public static void Click (GameObject clicked) { clicked.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver); }

		/// <summary>Delivers a trigger contact to the scripts of both objects.</summary>
		public static void Trigger (GameObject a, GameObject b, ContactPhase phase)
		{
			if (!Touching(a, b, phase)) return;
			string message = "OnTrigger" + phase;
			foreach (MonoBehaviour s in Scripts(a)) Call(s, message, b.GetComponent<Collider>());
			foreach (MonoBehaviour s in Scripts(b)) Call(s, message, a.GetComponent<Collider>());
		}

		/// <summary>Delivers a collision to the scripts of both objects: relativeVelocity and normal as a sees them.</summary>
		public static void Collide (GameObject a, GameObject b, ContactPhase phase, Vector3 relativeVelocity = default(Vector3), Vector3 normal = default(Vector3))
		{
			if (!Touching(a, b, phase)) return;
			string message = "OnCollision" + phase;
			Collision forA = Collision.Make(a, b, relativeVelocity, normal), forB = Collision.Make(b, a, -relativeVelocity, -normal);
			foreach (MonoBehaviour s in Scripts(a)) Call(s, message, forA);
			foreach (MonoBehaviour s in Scripts(b)) Call(s, message, forB);
		}

		static bool Touching (GameObject a, GameObject b, ContactPhase phase)
		{
			if (a == null || b == null || !a.activeInHierarchy || !b.activeInHierarchy) return false;
			if (phase == ContactPhase.Exit) return true;
			Collider ca = a.GetComponent<Collider>(), cb = b.GetComponent<Collider>();
			return (ca == null || ca.enabled) && (cb == null || cb.enabled);
		}

		static IEnumerable<MonoBehaviour> Scripts (GameObject go)
		{
			return go.components.OfType<MonoBehaviour>().Where(s => s.enabled).ToList();
		}

		internal static IEnumerable<GameObject> SceneObjects () { return scene.ToArray(); }

		static IEnumerable<Component> SceneComponents () { return scene.SelectMany(go => go.components); }

		static List<MonoBehaviour> Behaviours () { return SceneComponents().OfType<MonoBehaviour>().ToList(); }

		internal static void Register (GameObject go)
		{
			if (go.isAsset || scene.Contains(go)) return;
			scene.Add(go);
			foreach (Transform child in go.transform) Register(child.gameObject);
		}

		internal static void MakeAsset (GameObject go)
		{
			go.isAsset = true;
			scene.Remove(go);
			foreach (Transform child in go.transform) MakeAsset(child.gameObject);
		}

		internal static void Added (Component c)
		{
			if (building > 0) toAwake.Add(c);
			else Awake(c);
		}

		internal static void AwakeTree (GameObject go)
		{
			if (!go.activeInHierarchy || go.isAsset) return;
			foreach (Component c in go.components.ToArray()) Added(c);
			foreach (Transform child in go.transform) AwakeTree(child.gameObject);
		}

		static void Awake (Component c)
		{
			if (c is MonoBehaviour b && !b.awoken && b.Live) {
				b.awoken = true;
				Call(b, "Awake");
			}
		}

		internal static void Deactivated (GameObject go)
		{
			foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>()) b.StopAllCoroutines();
			foreach (Transform child in go.transform) Deactivated(child.gameObject);
		}

		internal static void QueueDestroy (Object obj, float when) { toDestroy.Add(new KeyValuePair<Object, float>(obj, when)); }

		internal static void DestroyNow (Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject go) {
				foreach (Transform child in go.transform) DestroyNow(child.gameObject);
				foreach (Component c in go.components.ToArray()) DestroyNow(c);
				go.transform.Attach(null);
				scene.Remove(go);
			} else if (obj is Component c && !(obj is Transform)) {
				c.gameObject.components.Remove(c);
				if (c is MonoBehaviour b) {
					b.StopAllCoroutines();
					if (b.awoken) Call(b, "OnDestroy");
				}
			}
			obj.OnDestroyed();
		}

		internal static MethodInfo FindMethod (Type type, string name)
		{
			string key = type.FullName + "." + name;
			if (methods.TryGetValue(key, out MethodInfo found)) return found;
			for (Type t = type; t != null && found == null && t != typeof(MonoBehaviour); t = t.BaseType)
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
			return methods[key] = found;
		}

		/// <summary>Calls a message on a live, enabled script.</summary>
		static void Call (MonoBehaviour b, string message, object value = null)
		{
			if (b.Live && b.enabled && (b.awoken || message == "Awake")) Send(b, message, value);
		}

		internal static bool Send (MonoBehaviour b, string message, object value)
		{
			MethodInfo m = FindMethod(b.GetType(), message);
			if (m == null) return false;
			try {
				m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { value });
			} catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException);
			}
			return true;
		}

		internal static void Step (Coroutine c)
		{
			if (c.done) return;
			bool more;
			try {
				more = c.routine.MoveNext();
			} catch (Exception e) {
				Debug.LogException(e);
				more = false;
			}
			if (c.done) return;
			if (!more) {
				Stop(c);
				foreach (Coroutine waiter in c.waiters.ToArray()) Step(waiter);
				return;
			}
			object current = c.routine.Current;
			c.waitingFor = current;
			if (current is Coroutine inner && !inner.done) inner.waiters.Add(c);
			else if (current is WaitForFixedUpdate) waitingFixed.Add(c);
			else {
				c.resumeAt = current is WaitForSeconds w ? Time.time + w.seconds : 0f;
				waitingFrame.Add(c);
			}
		}

		internal static void Stop (Coroutine c)
		{
			c.done = true;
			c.owner.coroutines.Remove(c);
		}

		static void Resume (List<Coroutine> waiting)
		{
			Coroutine[] now = waiting.ToArray();
			waiting.Clear();
			foreach (Coroutine c in now) {
				if (c.done) continue;
				if (c.resumeAt > Time.time + 1e-5f) waiting.Add(c);
				else Step(c);
			}
		}

		internal static void LoadLevel (int index, string name)
		{
			if (name != null) index = levels.Where(l => l.Value.Key == name).Select(l => l.Key).DefaultIfEmpty(-1).First();
			if (!levels.ContainsKey(index)) {
				Debug.LogError("Level '" + (name ?? index.ToString()) + "' (" + index + ") couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			levelToLoad = index;
		}

		static void LoadPending ()
		{
			if (levelToLoad < 0) return;
			int index = levelToLoad;
			levelToLoad = -1;
			foreach (GameObject go in scene.ToArray())
				if (go.transform.parent == null && !go.keep) DestroyNow(go);
			Application.loadedLevel = index;
			Application.loadedLevelName = levels[index].Key;
			Debug.Log("Loaded level " + index + " (" + levels[index].Key + ")");
			Build(levels[index].Value);
		}
	}
}
