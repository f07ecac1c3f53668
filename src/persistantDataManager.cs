using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Loads the saved data on first use and saves it to a file in Application.persistentDataPath.
/// </summary>
public static class persistantDataManager {

	private static PersistantData data;

	private static string path {
		get { return Path.Combine(Application.persistentDataPath, "persistantData.xml"); }
	}

	/// <summary>
	/// Set to null, the data is read again on next use.
	/// </summary>
	public static PersistantData gameData {
		get {
			if (data == null)
				data = loadData();
			return data;
		}
		set { data = value; }
	}

	// With no file, or one that cannot be read, the game starts anew with its first level open.
	private static PersistantData loadData () {
		try {
			using (FileStream stream = File.OpenRead(path))
				return (PersistantData)new XmlSerializer(typeof(PersistantData)).Deserialize(stream);
		} catch (Exception e) {
			if (!(e is FileNotFoundException || e is DirectoryNotFoundException))
				Debug.LogWarning("Saved data could not be read: " + e.Message);
			PersistantData newData = new PersistantData();
			newData.levels.Add(new Level(LevelInformation.data[2].description, 2));
			return newData;
		}
	}

	public static void saveData () {
		Directory.CreateDirectory(Application.persistentDataPath);
		using (FileStream stream = File.Create(path))
			new XmlSerializer(typeof(PersistantData)).Serialize(stream, gameData);
	}

	public static Level findLevel (int levelNumber) {
		return gameData.levels.FirstOrDefault(l => l.levelNumber == levelNumber) ?? new Level(string.Empty);
	}

	public static Level findLevel (string levelName) {
		return gameData.levels.FirstOrDefault(l => l.levelName == levelName) ?? new Level(string.Empty);
	}
}
