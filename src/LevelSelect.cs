/*
 * Shows a level's details panel when a level is picked on the map. On the int "LevelSelect"
 * message it fades its own panel in and fades the listed panels out. It then fills in the par
 * time, best time, description and Play button state, and spawns a prize model. onBack reverses
 * the fades to the alphas saved on opening and destroys the prize. onPlay either broadcasts
 * "LoadLevelNumber" or, for levels above 7 without the full version, starts a purchase.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

public class LevelSelect : MonoBehaviour
{
	public UILabel description;
	public UILabel parTimeValue;
	public UILabel bestTimeValue;
	public Transform prizeContainer;
	public UIButton playButton;
	public UILabel playLabel;
	public MenuCameraAnimator mapMenu;
	public List<UIPanel> panels;
	public float fadeTime = 0.25f;

	private UIPanel panel;
	private int levelNumber;
	/// <summary>
	/// Alpha each covered panel had when the details opened, so onBack can restore it; cleared and
	/// refilled on every open.
	/// </summary>
	private Dictionary<UIPanel, float> panelAlpha = new Dictionary<UIPanel, float> ();
	private GameObject prize;
	private bool panelOpen;
	private bool waiting;

	void Awake ()
	{
		// Subscribed in Awake and removed in OnDestroy, so the listener lives exactly as long as
		// the component.
		Messenger<int>.AddListener ("LevelSelect", onLevelSelect);
	}

	void Start ()
	{
		panel = GetComponent<UIPanel> ();
	}

	void OnDestroy ()
	{
		Messenger<int>.RemoveListener ("LevelSelect", onLevelSelect);
	}

	void onLevelSelect (int levelNumber)
	{
		// Ignores selections while the panel is already open or while the camera is not in map
		// mode, so a second pick can't spawn a second prize.
		if (!panelOpen && mapMenu.mapMode) {
			panelOpen = true;

			this.levelNumber = levelNumber;

			gameObject.SetActive (true);

			StartCoroutine (fadeUI (panel, 1, fadeTime));

			panelAlpha.Clear ();
			// Each panel's current alpha is saved before its fade to 0 starts; Dictionary.Add
			// throws if the same panel appears twice in the list.
			panels.ForEach (p => { panelAlpha.Add (p, p.alpha); StartCoroutine (fadeUI (p, 0, fadeTime)); });

			LevelInformation.LevelData startingLevelData = LevelInformation.data [levelNumber];

			TimeSpan parTimeSpan = TimeSpan.FromSeconds (startingLevelData.parTime);
			// Formats as minutes:seconds.milliseconds, e.g. 83.5 s gives 1:23.500; Minutes is only
			// the minutes component, so whole hours don't show.
			parTimeValue.text = string.Format ("{0}:{1}.{2}", parTimeSpan.Minutes, parTimeSpan.Seconds.ToString ("D2"), parTimeSpan.Milliseconds.ToString ("D3"));

			Level currentLevel = persistantDataManager.findLevel (levelNumber);

			// Best time is shown only once the saved level's status is anything other than
			// uncompleted.
			if (currentLevel.status != levelStatus.uncompleted) {
				TimeSpan bestTimeSpan = TimeSpan.FromSeconds (currentLevel.time);
				bestTimeValue.text = string.Format ("{0}:{1}.{2}", bestTimeSpan.Minutes, bestTimeSpan.Seconds.ToString ("D2"), bestTimeSpan.Milliseconds.ToString ("D3"));
			} else
				bestTimeValue.text = "Not Completed";

			description.text = startingLevelData.description;

			if (!InAppPurchaseMarble.fullVersion () && levelNumber > 7) {
				playLabel.text = "Get Full Version";
				playButton.isEnabled = true;
			} else {
				playLabel.text = "Play <ar>";
				// Play is enabled only when the saved level list holds an entry with this level
				// number.
				playButton.isEnabled = persistantDataManager.gameData.levels.Count(l => l.levelNumber == levelNumber) > 0 ? true : false;
			}

			GameObject prizeInstance = (GameObject)Instantiate (startingLevelData.prize);
			Transform prizeTransform = prizeInstance.transform;
			prizeTransform.parent = prizeContainer;
			// Scaled 250 times inside the container and placed at its local origin, keeping the
			// prefab's world rotation.
			prizeTransform.localScale = Vector3.one * 250; 
			prizeTransform.rotation = startingLevelData.prize.transform.rotation;
			prizeTransform.localPosition = Vector3.zero;

			prize = prizeInstance;
		}
	}

	public void onBack ()
	{
		if (gameObject.activeSelf) {
			StartCoroutine (fadeUI (panel, 0, fadeTime));

			if (panelAlpha.Count != 0)
				panels.ForEach (p => StartCoroutine (fadeUI (p, panelAlpha [p], fadeTime)));

			if (prize != null)
				Destroy (prize);
			prize = null;

			panelOpen = false;
		}
	}

	public void onPlay ()
	{
		// Same rule as the details screen: above level 7 without the full version Play starts a
		// purchase, and waiting blocks a second Buy until the callback clears it.
		if (!InAppPurchaseMarble.fullVersion () && levelNumber > 7) {
			if (!waiting) {
				waiting = true;
				Reign.InAppPurchaseManager.MainInAppAPI.Buy (0, buyAppCallback);
			}
		} else {
			Messenger<int>.Broadcast ("LoadLevelNumber", levelNumber);
		}
	}

	/// <summary>
	/// Alpha follows elapsed time over transTime, e.g. 0 to 1 over 0.25 s is 0.5 after 0.125 s;
	/// Mathf.Lerp clamps the fraction at 1, so alpha lands exactly on newAlpha and the loop ends.
	/// </summary>
	IEnumerator fadeUI (UIPanel pan, float newAlpha, float transTime)
	{
		pan.gameObject.SetActive (true);

		float phaseStartTime = Time.time;
		float startAlpha = pan.alpha;

		while (pan.alpha != newAlpha) {
			float fracJourney = (Time.time - phaseStartTime) / transTime; 
			pan.alpha = Mathf.Lerp (startAlpha, newAlpha, fracJourney);
			yield return null;
		}

		// Panels faded to 0 are deactivated; when the faded panel is this details panel, Play is
		// re-enabled as well.
		if (newAlpha == 0) {
			if (pan == panel)
				playButton.isEnabled = true;
			pan.gameObject.SetActive (false);
		}
	}

	private void buyAppCallback (string inAppID, bool succeeded)
	{
		// Cleared whether or not the purchase succeeded, so Play can be pressed again; on success
		// the full-version flag is saved and the label reset.
		waiting = false;

		// For demonstration purposes, get app index for the purchased inAppID
		int appIndex = Reign.InAppPurchaseManager.MainInAppAPI.GetAppIndexForAppID (inAppID);
		if (succeeded) {
			persistantDataManager.gameData.fullVersion = true;
			persistantDataManager.saveData ();
			playLabel.text = "Play <ar>";
		}
	}
}
