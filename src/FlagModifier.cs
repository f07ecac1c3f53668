using UnityEngine;

/// <summary>
/// A level's flag on the map: shown when the saved data holds its level.
/// </summary>
public class FlagModifier : MonoBehaviour {

	public string levelName;
	public int levelNumber;

	void Start () {
		checkFlag();
	}

	/// <summary>
	/// Switches the renderers, not the object, so that UnlockLevels can still find the flag.
	/// </summary>
	public void checkFlag () {
		bool open = persistantDataManager.findLevel(levelNumber).levelName != string.Empty;
		foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
			r.enabled = open;
	}
}
