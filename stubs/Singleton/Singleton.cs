// Stand-in for the Singleton plug-in (the scene's one instance of a behaviour), written from its callers in src/.
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour {
	static T instance;

	/// <summary>The scene's T, looked up on first use and again once the kept one is destroyed.</summary>
	public static T Instance {
		get {
			if (instance == null)
				instance = (T)Object.FindObjectOfType(typeof(T));
			return instance;
		}
	}
}
