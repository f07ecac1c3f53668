// Stand-in for UnityEngine.Object: names, null for destroyed objects, Instantiate, Destroy and the scene queries.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string objectName;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		/// <summary>
		/// Unity gives each object a unique instance ID. This stub returns the runtime hash code,
		/// which two live objects can share.
		/// </summary>
		public int GetInstanceID () { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

		public static bool operator == (Object a, Object b)
		{
			bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator != (Object a, Object b) { return !(a == b); }

		public static implicit operator bool (Object o) { return o != null; }

		public override bool Equals (object o) { return o is Object other ? this == other : o == null && destroyed; }

		public override int GetHashCode () { return GetInstanceID(); }

		public override string ToString () { return name + " (" + GetType().Name + ")"; }

		public static Object Instantiate (Object original)
		{
			GameObject source = original is Component c ? c.gameObject : original as GameObject;
			if (source == null) return original.CloneAsset();
			return Clone(original, source, source.transform.position, source.transform.rotation);
		}

		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation)
		{
			GameObject source = original is Component c ? c.gameObject : (GameObject)original;
			return Clone(original, source, position, rotation);
		}

		internal virtual Object CloneAsset () { return (Object)MemberwiseClone(); }

		static Object Clone (Object original, GameObject source, Vector3 position, Quaternion rotation)
		{
			var map = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(source, null, map);
			copy.name = source.name + "(Clone)";
			foreach (var pair in map)
				if (pair.Key is Component from && !(from is Transform))
					CopyFields(from, (Component)pair.Value, map);
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			copy.transform.localScale = source.transform.localScale;
			Host.Register(copy);
			Host.AwakeTree(copy);
			return map[original];
		}

		static GameObject CopyTree (GameObject from, Transform parent, Dictionary<Object, Object> map)
		{
			var to = new GameObject(from.name, false) { layer = from.layer, tag = from.tag };
			to.activeSelfValue = from.activeSelf;
			map[from] = to;
			map[from.transform] = to.transform;
			to.transform.SetLocal(from.transform);
			if (parent != null) to.transform.Attach(parent);
			foreach (Component c in from.components)
				if (!(c is Transform)) {
					var made = (Component)Activator.CreateInstance(c.GetType(), true);
					to.Attach(made);
					map[c] = made;
				}
			foreach (Transform child in from.transform)
				CopyTree(child.gameObject, to.transform, map);
			return to;
		}

		static void CopyFields (object from, object to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsNotSerialized || f.IsInitOnly) continue;
					bool inEngine = t.Namespace == "UnityEngine";
					if (!inEngine && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					if (!inEngine && !Serializable(f.FieldType)) continue;
					f.SetValue(to, CopyValue(f.GetValue(from), map));
				}
			}
		}

		static bool Serializable (Type t)
		{
			if (t.IsArray) return Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface) return false;
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			return t.IsSerializable || t.Namespace == "UnityEngine";
		}

		static object CopyValue (object value, Dictionary<Object, Object> map)
		{
			if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum) return value;
			if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
			if (value is Array array) {
				Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
				return copy;
			}
			if (value is IList list && value.GetType().IsGenericType) {
				var copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list) copy.Add(CopyValue(item, map));
				return copy;
			}
			if (value.GetType().IsValueType || !value.GetType().IsSerializable) return value;
			object made = Activator.CreateInstance(value.GetType(), true);
			for (Type t = value.GetType(); t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					f.SetValue(made, CopyValue(f.GetValue(value), map));
			return made;
		}

		public static void Destroy (Object obj) { Destroy(obj, 0f); }

		public static void Destroy (Object obj, float t)
		{
			if (obj != null) Host.QueueDestroy(obj, Time.time + t);
		}

		public static void DestroyImmediate (Object obj)
		{
			if (obj != null) Host.DestroyNow(obj);
		}

		internal virtual void OnDestroyed () { destroyed = true; }

		public static void DontDestroyOnLoad (Object obj)
		{
			GameObject go = obj is Component c ? c.gameObject : obj as GameObject;
			// Unity keeps only root objects and warns when it is given a child. This stub marks
			// the child's root as kept instead.
			if (go != null) go.transform.root.gameObject.keep = true;
		}

		public static Object FindObjectOfType (Type type) { return FindObjectsOfType(type).FirstOrDefault(); }

		public static T FindObjectOfType<T> () where T : Object { return (T)FindObjectOfType(typeof(T)); }

		public static Object[] FindObjectsOfType (Type type)
		{
			var found = new List<Object>();
			foreach (GameObject go in Host.SceneObjects())
				if (go.activeInHierarchy) {
					if (type.IsInstanceOfType(go)) found.Add(go);
					found.AddRange(go.components.Where(type.IsInstanceOfType));
				}
			return found.ToArray();
		}

		public static T[] FindObjectsOfType<T> () where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
	}
}
