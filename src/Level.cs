/// <summary>
/// A level in the saved data. A level never won has no best time, so any run beats it.
/// </summary>
public class Level {

	public string levelName = string.Empty;
	public int levelNumber;
	public levelStatus status = levelStatus.uncompleted;
	public float time = float.MaxValue;
	public int collectables;

	public Level () {
	}

	public Level (string levelName) {
		this.levelName = levelName;
	}

	public Level (string levelName, int levelNumber) : this(levelName) {
		this.levelNumber = levelNumber;
	}
}
