/*
 * Sets up one marble choice. It clears the lock when the named level's status is at or below
 * unlockStatus, or when locked already starts false. It then spawns the prefab under the child
 * Spin transform on the UI layer.
 */
using UnityEngine;

public class MarbleInfo : MonoBehaviour
{
	public GameObject prefab;
	public bool locked = true;
	public string levelUnlock;
	public levelStatus unlockStatus;
	public UILabel lockLabel;

	// Use this for initialization
	void Start ()
	{
		Transform spinTransform = GetComponentInChildren<Spin> ().transform;
		Level level = persistantDataManager.findLevel (levelUnlock);
		if (level.status <= unlockStatus || !locked) {
			locked = false;
			lockLabel.enabled = false;
		}

		GameObject marblePrefab = (GameObject)Instantiate (prefab);
		Transform marbleTransform = marblePrefab.transform;
		marbleTransform.parent = spinTransform;
		marbleTransform.localScale = prefab.transform.localScale; 
		marbleTransform.rotation = prefab.transform.rotation;
		marbleTransform.localPosition = Vector3.zero;

		marblePrefab.layer = LayerMask.NameToLayer ("UI");
		// Only direct children are moved to the UI layer; deeper descendants keep theirs.
		foreach (Transform child in marbleTransform)
			child.gameObject.layer = LayerMask.NameToLayer ("UI");
	}
	
}
