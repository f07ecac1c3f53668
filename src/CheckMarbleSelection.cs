using UnityEngine;

public class CheckMarbleSelection : MonoBehaviour {

	public UICenterOnChild marbleSelect;

	/// <summary>
	/// Centres the marble select on the saved marble.
	/// </summary>
	public void CenterSelectedMarble () {
		foreach (MarbleInfo marbleInfo in marbleSelect.GetComponentsInChildren<MarbleInfo>()) {
			if (marbleInfo.prefab.name == persistantDataManager.gameData.selectedMarble)
				marbleSelect.CenterOn(marbleInfo.transform);
		}
	}
}
