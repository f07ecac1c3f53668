// Stand-in for UnityEngine's runtime services: Time, Debug, Application, Resources, Screen, Input,
// QualitySettings, SystemInfo, LayerMask, and the attributes the scripts carry.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		public static int frameCount { get; internal set; }
		public static float fixedDeltaTime = 0.02f;
		public static float timeScale = 1f;
		/// <summary>
		/// Unlike Unity, time here is only frames times fixedDeltaTime, so 100 frames at 0.02 give
		/// 2 seconds. timeScale is ignored, and deltaTime always equals fixedDeltaTime rather than
		/// scaling with timeScale.
		/// </summary>
		public static float time { get { return (float)(frameCount * (double)fixedDeltaTime); } }
		public static float deltaTime { get { return fixedDeltaTime; } }
		/// <summary>
		/// Unity counts real seconds since startup here. This stub returns the same frame-based
		/// value as time.
		/// </summary>
		public static float realtimeSinceStartup { get { return time; } }
		public static float timeSinceLevelLoad { get { return time; } }
	}

	public static class Debug
	{
		public static void Log (object message) { Write(message?.ToString()); }
		public static void LogWarning (object message) { Write("Warning: " + message); }
		public static void LogError (object message) { Write("Error: " + message); }
		public static void LogException (Exception e) { Write("Exception: " + e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace?.Split('\n')[0]); }

		static void Write (string line)
		{
			Host.log.Add(line);
			Console.WriteLine(line);
		}
	}

	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, WP8Player, BB10Player, MetroPlayerX64 }

	public static class Application
	{
		public static int loadedLevel { get; internal set; } = -1;
		public static string loadedLevelName { get; internal set; } = string.Empty;
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }

		/// <summary>Where the game saves; the host may point it elsewhere.</summary>
		public static string persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".unity3d");

		public static RuntimePlatform platform {
			get {
				if (OperatingSystem.IsWindows()) return RuntimePlatform.WindowsPlayer;
				if (OperatingSystem.IsMacOS()) return RuntimePlatform.OSXPlayer;
				return RuntimePlatform.LinuxPlayer;
			}
		}

		public static void LoadLevel (int index) { Host.LoadLevel(index, null); }
		public static void LoadLevel (string name) { Host.LoadLevel(-1, name); }

		/// <summary>There is no browser here: the address is printed.</summary>
		public static void OpenURL (string url) { Debug.Log("OpenURL " + url); }

		/// <summary>
		/// Unity closes the player here. This stub does nothing.
		/// </summary>
		public static void Quit () { }
	}

	public static class Resources
	{
		static readonly Dictionary<string, GameObject> placeholders = new Dictionary<string, GameObject>();

		/// <summary>The game's art is missing: any path gives a blank placeholder asset named after it.</summary>
		public static Object Load (string path)
		{
			// Unity returns null for a path with no asset. This stub makes and caches an asset
			// from Host.Asset for any new path.
			if (!placeholders.TryGetValue(path, out GameObject asset))
				placeholders[path] = asset = Host.Asset(path);
			return asset;
		}

		public static T Load<T> (string path) where T : Object { return Load(path) as T; }
	}

	public static class Screen
	{
		public static int width = 1280;
		public static int height = 720;
	}

	public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276 }

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
	}

	/// <summary>The input reads what the host sets; a key pressed reads as down for one frame.</summary>
	public static class Input
	{
		public static Vector3 acceleration;
		public static Touch[] touches = new Touch[0];
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), held = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

		public static int touchCount { get { return touches.Length; } }
		public static Touch GetTouch (int index) { return touches[index]; }
		public static bool GetKeyDown (KeyCode key) { return down.Contains(key); }
		public static bool GetKey (KeyCode key) { return held.Contains(key); }
		public static float GetAxis (string axisName) { return axes.TryGetValue(axisName, out float v) ? v : 0f; }

		public static void PressKey (KeyCode key)
		{
			down.Add(key);
			held.Add(key);
		}

		public static void SetAxis (string axisName, float value) { axes[axisName] = value; }

		internal static void EndFrame ()
		{
			held.ExceptWith(down);
			down.Clear();
		}

		internal static void Clear ()
		{
			acceleration = Vector3.zero;
			touches = new Touch[0];
			down.Clear();
			held.Clear();
			axes.Clear();
		}
	}

	/// <summary>The project's settings (its layers and quality levels), read from the file the game ships.</summary>
	static class ProjectSettings
	{
		internal static readonly string[] layers = new string[32];
		internal static readonly List<string> qualities = new List<string>();

		static ProjectSettings ()
		{
			string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };
			builtIn.CopyTo(layers, 0);
			string file = Path.Combine(AppContext.BaseDirectory, "ProjectSettings.txt");
			if (!File.Exists(file)) return;
			foreach (string line in File.ReadAllLines(file)) {
				string[] parts = line.Split(new[] { ' ' }, 3);
				if (parts[0] == "layer") layers[int.Parse(parts[1])] = parts[2];
				else if (parts[0] == "quality") qualities.Add(line.Substring(8));
			}
		}
	}

	public struct LayerMask
	{
		public int value;
		public static implicit operator int (LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask (int value) { return new LayerMask { value = value }; }
		public static int NameToLayer (string layerName) { return Array.IndexOf(ProjectSettings.layers, layerName); }
		public static string LayerToName (int layer) { return ProjectSettings.layers[layer] ?? string.Empty; }
	}

	public static class QualitySettings
	{
		static int level = -1;
		public static string[] names { get { return ProjectSettings.qualities.ToArray(); } }

		public static int GetQualityLevel () { return level < 0 ? names.Length - 1 : level; }

		public static void SetQualityLevel (int index, bool applyExpensiveChanges = true)
		{
			if (index >= 0 && index < names.Length) level = index;
		}
	}

	public static class SystemInfo
	{
		/// <summary>This machine's identifier: the same from run to run.</summary>
		public static string deviceUniqueIdentifier {
			get {
				string id = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
				byte[] hash = System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(id));
				return string.Concat(hash.Select(b => b.ToString("x2")));
			}
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;
		/// <summary>
		/// Unity also has constructors taking two or three types, which fill m_Type1 and m_Type2.
		/// This stub has only the one-type form.
		/// </summary>
		public RequireComponent (Type requiredComponent) { m_Type0 = requiredComponent; }
	}

	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public sealed class ContextMenu : Attribute
	{
		public ContextMenu (string itemName) { }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }
}
