/*
 * On click, replaces the saved game data with a fresh record holding one level entry per
 * FlagModifier in the scene, and saves it. It then has each flag recheck itself and marks every
 * MarbleInfo in the scene unlocked.
 */
using UnityEngine;

public class UnlockLevels : MonoBehaviour
{
	void OnClick ()
	{
		Debug.Log ("Unlock levels");

		PersistantData data = new PersistantData ();
		FlagModifier[] flagModifiers = FindObjectsOfType<FlagModifier> ();
		foreach (FlagModifier flagModifier in flagModifiers) {
			Level l = new Level (flagModifier.levelName);
			l.levelNumber = flagModifier.levelNumber;
			data.levels.Add (l);
		}

		persistantDataManager.gameData = data;
		persistantDataManager.saveData ();
		foreach (FlagModifier flagModifier in flagModifiers)
			flagModifier.checkFlag ();

		MarbleInfo[] marbleInfos = FindObjectsOfType<MarbleInfo> ();
		foreach (MarbleInfo marbleInfo in marbleInfos)
			marbleInfo.locked = false;
	
	}
}
