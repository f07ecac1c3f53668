using UnityEngine;

/// <summary>
/// The player's ball and the values of the level being played.
/// </summary>
public static class Player {

	public static GameObject gameObject;
	public static float levelTime;
	public static int collectables;
	public static int totalCollectables;
	public static levelStatus levelStatus = levelStatus.uncompleted;

	/// <summary>
	/// Resets the per-level values, as Load does.
	/// </summary>
	public static void clear () {
		levelTime = 0;
		collectables = 0;
		totalCollectables = 0;
		levelStatus = levelStatus.uncompleted;
	}
}
