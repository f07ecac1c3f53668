using System.Collections.Generic;

/// <summary>
/// Everything the game saves: the levels opened and won, the options, the full version and the marble.
/// </summary>
public class PersistantData {

	public List<Level> levels = new List<Level>();
	public float music = 1;
	public float soundFX = 1;
	public float graphics = 1;
	public bool fullVersion;
	public string deviceID = string.Empty;
	public string selectedMarble = "Cats Eye 1";
}
