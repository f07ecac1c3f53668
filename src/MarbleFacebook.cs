/*
 * Builds a feed post from a finished level's time, collectable count and medal, and sends it
 * through FB; init sets FB up once.
 */
using System;

/// <summary>
/// Shares a level's score through the social SDK.
/// </summary>
public static class MarbleFacebook {

	public static void init () {
		if (!FB.IsInitialized)
			FB.Init(null);
	}

	public static void PostScore (float levelTime, int collectables, int totalCollectables, string level, int levelNumber, levelStatus status) {
		TimeSpan time = TimeSpan.FromSeconds(levelTime);
		string caption = "Level " + levelNumber + ": " + level;
		// The time reads minutes:seconds.milliseconds, so 75.5 s gives "1:15.500"; hours are
		// dropped, since TimeSpan.Minutes runs only from 0 to 59.
		string description = "Finished in " + time.Minutes + ":" + time.Seconds.ToString("D2") + "." + time.Milliseconds.ToString("D3")
			+ " with " + collectables + " of " + totalCollectables + " collectables, " + status + " medal";
		FB.Feed(caption, description);
	}
}
