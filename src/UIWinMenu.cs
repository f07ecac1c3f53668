/*
 * Runs the end-of-level screen. On "LevelComplete" it fills a table with one icon per collected
 * and missed collectable and counts the time up with easing. It awards gold, silver or bronze with
 * a matching label and banner material, merges the result into the saved level record, and adds
 * the next level when allowed before saving. "TriggerNextLevel" loads the next scene or, from
 * level 7 on without the full version, starts a purchase. The player's "Respawn" clears the
 * spawned icons and label.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using System;

public class UIWinMenu : MonoBehaviour
{

	public UILabel timeValue;
	public UITable collectableTable;
	public UILabel note;
	public TweenColor background;
	public Transform levelComplete;
	public GameObject goldLabelPrefab;
	public GameObject silverLabelPrefab;
	public GameObject bronzeLabelPrefab;

	public List<Renderer> Banners;
	public Material goldMaterial;
	public Material silverMaterial;
	public Material bronzeMaterial;

	public Interpolate.EaseType easeType;
	public float countTime = 1.0f;
	public GameObject collectableIconPrefab;
	public GameObject unacquiredCollectableIconPrefab;
	public Mesh bannerMesh;
	public UILabel nextLevelLabel;
	private Interpolate.Function ease;
	private bool waiting;

	void Awake ()
	{
		Messenger.AddListener ("LevelComplete", onLevelComplete);
		Messenger.AddListener ("TriggerNextLevel", onTriggerNextLevel);
		Messenger<GameObject>.AddListener ("Respawn", onRespawn);
	}

	// Use this for initialization
	void Start ()
	{
		// Built once from easeType; countUpTime calls it every frame.
		ease = Interpolate.Ease (easeType);

		foreach (Renderer banner in Banners) {
			// Every banner gets the same mesh, and its MegaModifyObject is told the mesh changed.
			banner.GetComponent<MeshFilter> ().mesh = bannerMesh;
			banner.GetComponent<MegaModifyObject> ().MeshUpdated ();
		}
	}

	void OnDestroy ()
	{
		Messenger.RemoveListener ("LevelComplete", onLevelComplete);
		Messenger.RemoveListener ("TriggerNextLevel", onTriggerNextLevel);
		Messenger<GameObject>.RemoveListener ("Respawn", onRespawn);
	}

	void onLevelComplete ()
	{
		background.ResetToBeginning ();
		background.PlayForward ();

		Transform tableTransform = collectableTable.transform;

		// Collected icons are staggered: icon i starts at (collectables - i)/20 of the clip, e.g.
		// with 3 collected they start at 3/20, 2/20 and 1/20 of its length.
		for (int i = 0; i < Player.collectables; i++) {
			GameObject icon = (GameObject)Instantiate (collectableIconPrefab);
			Transform iconTransform = icon.transform;

			Vector3 localScale = iconTransform.localScale;
			iconTransform.rotation = tableTransform.rotation;
			// Scale is read before parenting and written back after, so the icon keeps its prefab
			// scale under the table.
			iconTransform.parent = tableTransform;
			iconTransform.localScale = localScale;
			iconTransform.localPosition = Vector3.zero;

			AnimationState state = icon.animation ["Take 001"];
			state.time = (state.length / 20f) * (Player.collectables - i);
		}

		// The remaining slots up to totalCollectables get the unacquired icon; a count of zero or
		// less adds none.
		for (int i = 0; i < Player.totalCollectables - Player.collectables; i++) {
			GameObject icon = (GameObject)Instantiate (unacquiredCollectableIconPrefab);
			Transform iconTransform = icon.transform;

			Vector3 localScale = iconTransform.localScale;
			iconTransform.rotation = tableTransform.rotation;
			iconTransform.parent = tableTransform;
			iconTransform.localScale = localScale;
			iconTransform.localPosition = Vector3.zero;

		}

		collectableTable.Reposition ();

		//really hacked but saves time on doing math to center table
		Vector3 tablePosition = collectableTable.transform.localPosition;
		// Moves the table left by padding.x per collectable, e.g. 5 collectables with padding 20
		// puts it at x = -100.
		tablePosition.x = -(collectableTable.padding.x * Player.totalCollectables);
		collectableTable.transform.localPosition = tablePosition;

		StartCoroutine (countUpTime (Player.levelTime));

		// Gold needs both a time under par and every collectable, and silver needs only the time.
		// Anything else is bronze, including all collectables with a missed par.
		bool timeRestriction = Player.levelTime < Singleton<LevelInfo>.Instance.parTime;
		bool collectRestriction = Player.collectables == Player.totalCollectables;
		levelStatus status;

		if (timeRestriction && collectRestriction) {
			status = levelStatus.gold;

			GameObject labelInstance = (GameObject)Instantiate (goldLabelPrefab);
			Vector3 labelScale = labelInstance.transform.localScale;
			labelInstance.transform.parent = levelComplete;
			labelInstance.transform.localPosition = Vector3.zero;
			labelInstance.transform.localScale = labelScale;
			// The label keeps its prefab scale and combines the container's rotation with the
			// prefab's.
			labelInstance.transform.rotation = levelComplete.rotation * goldLabelPrefab.transform.rotation;

			Banners.ForEach (b => b.sharedMaterial = goldMaterial);
		} else if (timeRestriction) {
			status = levelStatus.silver;
			GameObject labelInstance = (GameObject)Instantiate (silverLabelPrefab);
			Vector3 labelScale = labelInstance.transform.localScale;
			labelInstance.transform.parent = levelComplete;
			labelInstance.transform.localPosition = Vector3.zero;
			labelInstance.transform.localScale = labelScale;
			labelInstance.transform.rotation = levelComplete.rotation * silverLabelPrefab.transform.rotation;

			Banners.ForEach (b => b.sharedMaterial = silverMaterial);
		} else {
			status = levelStatus.bronze;

			GameObject labelInstance = (GameObject)Instantiate (bronzeLabelPrefab);
			Vector3 labelScale = labelInstance.transform.localScale;
			labelInstance.transform.parent = levelComplete;
			labelInstance.transform.localPosition = Vector3.zero;
			labelInstance.transform.localScale = labelScale;
			labelInstance.transform.rotation = levelComplete.rotation * bronzeLabelPrefab.transform.rotation;

			Banners.ForEach (b => b.sharedMaterial = bronzeMaterial);
		}

		// Kept on Player, where the share button reads it to post the medal.
		Player.levelStatus = status;

		//update memory and save
		Level currentLevel = persistantDataManager.findLevel (Application.loadedLevel);
		if (currentLevel.levelName != string.Empty)
			persistantDataManager.gameData.levels.Remove (currentLevel);

		currentLevel.levelName = Singleton<LevelInfo>.Instance.levelName;
		currentLevel.levelNumber = Application.loadedLevel;

		// Best values only improve: collectables and time are replaced only when beaten, and an
		// equal time shows the previous best.
		if (currentLevel.collectables < Player.collectables)
			currentLevel.collectables = Player.collectables;
		if (currentLevel.time > Player.levelTime) {
			currentLevel.time = Player.levelTime;

			note.text = "Congratulations New Best Time!";
		} else {
			TimeSpan oldTime = TimeSpan.FromSeconds (currentLevel.time);
			note.text = "Previous Best Time " + oldTime.Minutes + ":" + oldTime.Seconds.ToString ("D2") + "." + oldTime.Milliseconds.ToString ("D3");
		}

		// Saved status never drops: gold always writes gold, silver replaces anything but gold,
		// and bronze is written only when neither gold nor silver is recorded.
		if (status == levelStatus.gold)
			currentLevel.status = levelStatus.gold;
		else if (currentLevel.status != levelStatus.gold && status == levelStatus.silver)
			currentLevel.status = levelStatus.silver;
		else if (currentLevel.status != levelStatus.gold && currentLevel.status != levelStatus.silver&& status == levelStatus.bronze) {
			Debug.Log ("bronze");
			currentLevel.status = levelStatus.bronze;
		}

		persistantDataManager.gameData.levels.Add (currentLevel);
		// Below level 7, or with the full version, the next level is added to the saved list
		// unless an entry with its name exists; otherwise the next button offers the purchase.
		if (InAppPurchaseMarble.fullVersion () || Application.loadedLevel < 7) {
			if (persistantDataManager.gameData.levels.Count (l => l.levelName == Singleton<LevelInfo>.Instance.nextLevel) == 0)
				persistantDataManager.gameData.levels.Add (new Level (Singleton<LevelInfo>.Instance.nextLevel, Application.loadedLevel + 1));
		} else 
			nextLevelLabel.text = "Get Full Version";
		persistantDataManager.saveData ();
	}

	void onTriggerNextLevel ()
	{

		// Same gate as the unlock; waiting blocks repeated Buy calls until buyAppCallback runs.
		if (InAppPurchaseMarble.fullVersion () || Application.loadedLevel < 7) {
			GetComponent<UIPanel> ().enabled = false;
			Load.Level (Singleton<LevelInfo>.Instance.nextLevel);
		} else if (!waiting) {
			waiting = true;
			
			Reign.InAppPurchaseManager.MainInAppAPI.Buy (0, buyAppCallback);
		}
	}

	void buyAppCallback (string inAppID, bool succeeded)
	{
		// Cleared on success or failure; success saves the full-version flag with this device's
		// unique identifier and relabels the button.
		waiting = false;

		// For demonstration purposes, get app index for the purchased inAppID
		int appIndex = Reign.InAppPurchaseManager.MainInAppAPI.GetAppIndexForAppID (inAppID);
		if (succeeded) {
			persistantDataManager.gameData.fullVersion = true;
			persistantDataManager.gameData.deviceID = SystemInfo.deviceUniqueIdentifier;
			persistantDataManager.saveData ();
			nextLevelLabel.text = "Next Level <ar>";
		} 
	}

	void onRespawn (GameObject go)
	{
		// Only the player's respawn clears the screen; every child of the table and of the label
		// container is destroyed, so the next completion starts empty.
		if (Player.gameObject == go) {
			foreach (Transform c in collectableTable.transform)
				Destroy (c.gameObject);

			foreach (Transform c in levelComplete.transform)
				Destroy (c.gameObject);
		}
	}

	IEnumerator countUpTime (float finishedTime)
	{
		// Counts up from 0 to finishedTime over countTime seconds through the ease function; the
		// loop draws once more after endTime, so the last frame uses factor 1.
		float startTime = Time.time;
		float endTime = startTime + countTime;
		while (true) {
			float remainingTime = endTime - Time.time;
			float factor = Mathf.Clamp01 (1f - remainingTime / countTime);
			float easeFactor = ease (0f, 1f, factor, 1f);
			float display = Mathf.Lerp (0f, finishedTime, easeFactor);

			TimeSpan levelTimeSpan = TimeSpan.FromSeconds (display);
			timeValue.text = "<cl> " + levelTimeSpan.Minutes + ":" + levelTimeSpan.Seconds.ToString ("D2") + "." + levelTimeSpan.Milliseconds.ToString ("D3");
			if (Time.time > endTime)
				break;
			yield return null;
		}
	}
}
