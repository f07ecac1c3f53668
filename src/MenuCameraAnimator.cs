/*
 * Drives the main menu camera between screens. Message listeners set Animator triggers and fade 2D
 * panels with delayed coroutines; for the map they also change the field of view so the map's
 * 36-degree horizontal span fits the screen. In map mode Update turns touch drags and the vertical
 * axis into decaying momentum that scrolls the "UpMap" value. Level loads wait for a fade:
 * onLoadLevel stores a name or a number and broadcasts "FadeOut", and when "FinishedFading"
 * reports 1 the stored target loads and "FadeIn" follows.
 */
using UnityEngine;
using System.Collections;
using System.Linq;


public class MenuCameraAnimator : MonoBehaviour
{
	public UIPanel map2DMenu;
	public UIPanel trial2DMenu;
	public UIPanel select2DMenu;
	public UIPanel tributeLevelsMenu;
	public Animation outlineAnimation;
	public UICenterOnChild marbleSelect;
	public LevelSelect levelSelect;

	public float travel = 0.1f;
	public float touchMultiplier = 0.0005f;

	private Animator anim;
	/// <summary>
	/// Horizontal field of view the map should show; Start turns it into the vertical field of view
	/// that Camera.fieldOfView uses.
	/// </summary>
	private float mapHorzFOV = 36f;
	private float fovSpeed = 1;
	private float mapVertFOV;
	private Camera cam;
	public float upness;
	public bool mapMode;
	private float momentum;
	private float multiplierFactor;
	/// <summary>
	/// Pending load target: a non-empty name wins, otherwise levelNumber is used; each onLoadLevel
	/// overload resets the other.
	/// </summary>
	private string levelName = string.Empty;
	private int levelNumber = -1;

	void Awake ()
	{
		Messenger.AddListener ("TriggerMainMenu", onMainMenu);
		Messenger.AddListener ("TriggerOptionsMenu", optionsMenu);
		Messenger.AddListener ("TriggerHighScore", highScoreMenu);
		Messenger.AddListener ("TriggerPlay", onPlay); 
		Messenger.AddListener ("TriggerMap", onMapMenu);
		Messenger.AddListener ("TriggerMarbleSelect", onMarbleSelect);
		Messenger.AddListener ("TriggerCloseMarbleSelect", onCloseMarbleSelect);
		Messenger<string>.AddListener ("LoadLevel", onLoadLevel);
		Messenger<int>.AddListener ("LoadLevelNumber", onLoadLevel);
		Messenger<float>.AddListener ("FinishedFading", onFinishedFading);
	}

	// Use this for initialization
	void Start ()
	{
		anim = GetComponent<Animator> ();

		cam = gameObject.GetComponent<Camera> ();
		float mapHorzFOVRad = mapHorzFOV * Mathf.Deg2Rad;
		float mapHalfFOV = Mathf.Tan (mapHorzFOVRad * 0.5f);
		// Vertical FOV is 2·atan(tan(h/2)/aspect); with 36° at 16:9, tan 18° ≈ 0.325, divided by
		// 1.778 ≈ 0.183, giving about 20.7°.
		float mapVertFOVRad = Mathf.Atan (mapHalfFOV / cam.aspect) * 2;
		mapVertFOV = mapVertFOVRad * Mathf.Rad2Deg;

		StartCoroutine (fadeUI (trial2DMenu, 1, 0.5f, 2));

		// Dividing by screen height makes the same swipe fraction scroll the same amount at any
		// resolution.
		multiplierFactor = touchMultiplier / Screen.height;

		// The tribute menu and its Animator flag appear only once level 21 has a status other than
		// uncompleted.
		Level level = persistantDataManager.findLevel (21);
		if (level.status != levelStatus.uncompleted) {
			tributeLevelsMenu.alpha = 1;
			anim.SetBool ("Tributes", true);
		} else {
			tributeLevelsMenu.alpha = 0;
			anim.SetBool ("Tributes", false);
		}
	}

	void OnDestroy ()
	{
		Messenger.RemoveListener ("TriggerMainMenu", onMainMenu);
		Messenger.RemoveListener ("TriggerOptionsMenu", optionsMenu);
		Messenger.RemoveListener ("TriggerHighScore", highScoreMenu);
		Messenger.RemoveListener ("TriggerPlay", onPlay);
		Messenger.RemoveListener ("TriggerMap", onMapMenu);
		Messenger.RemoveListener ("TriggerMarbleSelect", onMarbleSelect);
		Messenger.RemoveListener ("TriggerCloseMarbleSelect", onCloseMarbleSelect);
		Messenger<string>.RemoveListener ("LoadLevel", onLoadLevel);
		Messenger<int>.RemoveListener ("LoadLevelNumber", onLoadLevel);
		Messenger<float>.RemoveListener ("FinishedFading", onFinishedFading);
	}

	// Update is called once per frame
	void Update ()
	{
		if (mapMode) {
			if (Input.GetKeyDown (KeyCode.Escape))
				onMainMenu ();

			if (Input.touchCount > 0) {
				if (Input.GetTouch (0).phase == TouchPhase.Moved) {
					Vector2 deltaMovement = Input.GetTouch (0).deltaPosition;
					// Dragging up (positive delta y) lowers momentum, moving upness toward 0.
					momentum += -deltaMovement.y * multiplierFactor;
				}
			}
			momentum += Input.GetAxis ("Vertical") * multiplierFactor;

			upness += momentum;

			// Kept in 0..1 before being handed to the Animator's "UpMap" parameter.
			upness = Mathf.Clamp01 (upness);

			anim.SetFloat ("UpMap", upness);
			// Per-frame friction: momentum keeps 1 - travel of itself, e.g. with travel 0.1 a
			// momentum of 0.01 becomes 0.009 next frame.
			momentum += momentum * -travel; 

		}
	
	}

	void onMainMenu ()
	{
		// Stops pending fades and FOV changes so they don't fight the main-menu transitions.
		StopAllCoroutines ();
		anim.SetTrigger ("ToMain");
		// Leaving the map also sets a 23° FOV, hides the map panel and closes any open level
		// details.
		if (mapMode) {
			StartCoroutine (changeFOV (23f));
			StartCoroutine (fadeUI (map2DMenu, 0, 0.5f, 0));
			levelSelect.onBack ();
			mapMode = false;
		}
		StartCoroutine (fadeUI (trial2DMenu, 1, 0.5f, 2));
	}

	void optionsMenu ()
	{

		StopAllCoroutines ();
		anim.SetTrigger ("ToOptions");
		StartCoroutine (fadeUI (trial2DMenu, 0, 0.5f, 0));
	}

	void highScoreMenu ()
	{
		anim.SetTrigger ("ToHighScore");
	}

	void onMapMenu ()
	{
		StopAllCoroutines ();
		anim.SetTrigger ("ToMap");
		upness = 0;
		mapMode = true;

		StartCoroutine (changeFOV (mapVertFOV));

		StartCoroutine (fadeUI (map2DMenu, 1, 0.5f, 1.5f));

		StartCoroutine (fadeUI (trial2DMenu, 0, 0.5f, 0));
	}

	public void onCredits ()
	{
		onLoadLevel ("credits final");
	}

	/// <summary>
	/// Stores a scene name and sets the number to -1, then starts the fade; the load itself happens
	/// in onFinishedFading.
	/// </summary>
	void onLoadLevel (string levelName)
	{
		this.levelName = levelName;
		this.levelNumber = -1;
		Messenger.Broadcast ("FadeOut", MessengerMode.DONT_REQUIRE_LISTENER);
	}

	void onLoadLevel (int levelNumber)
	{
		this.levelNumber = levelNumber;
		this.levelName = string.Empty;
		Messenger.Broadcast ("FadeOut", MessengerMode.DONT_REQUIRE_LISTENER);
	}

	/// <summary>
	/// Only a value of exactly 1 loads the stored target and then asks for a fade back in; other
	/// values are ignored.
	/// </summary>
	void onFinishedFading (float value)
	{
		if (value == 1) {
			if (levelName != string.Empty)
				Load.Level (levelName);
			else
				Load.Level (levelNumber);
			Messenger.Broadcast ("FadeIn", MessengerMode.DONT_REQUIRE_LISTENER);
		}
	}

	/// <summary>
	/// Leaving map mode stops Update's scrolling while the marble picker is shown, and any open
	/// level details close.
	/// </summary>
	void onMarbleSelect ()
	{
		mapMode = false;

		StartCoroutine (fadeUI (map2DMenu, 0, 0.5f, 0));

		StartCoroutine (fadeUI (select2DMenu, 1, 0.5f, 0.5f));

		ActiveAnimation.Play (outlineAnimation, AnimationOrTween.Direction.Forward);
		outlineAnimation.GetComponent<CheckMarbleSelection> ().CenterSelectedMarble ();

		levelSelect.onBack ();
	}

	void onCloseMarbleSelect ()
	{

		// Closing works only when the centred marble is unlocked; otherwise the picker stays open.
		// The chosen prefab's name is saved as the selected marble.
		MarbleInfo marbleInfo = marbleSelect.centeredObject.GetComponent<MarbleInfo> ();
		if (!marbleInfo.locked) {
			mapMode = true;

			StartCoroutine (fadeUI (select2DMenu, 0, 0.5f, 0));
			StartCoroutine (fadeUI (map2DMenu, 1, 0.5f, 0.5f));

			ActiveAnimation.Play (outlineAnimation, AnimationOrTween.Direction.Reverse);

			persistantDataManager.gameData.selectedMarble = marbleInfo.prefab.name;
			persistantDataManager.saveData ();

		}
	}

	/// <summary>
	/// Picks the first saved level with uncompleted status in list order and loads it through the
	/// fade path. The Max default is computed before the query runs, so it needs at least one saved
	/// level.
	/// </summary>
	void onPlay ()
	{
		// With every open level completed, Play goes to the highest one.
		int levelNumber = persistantDataManager.gameData.levels.Where (l => l.status == levelStatus.uncompleted).Select (l => l.levelNumber).DefaultIfEmpty (persistantDataManager.gameData.levels.Max (l => l.levelNumber)).First ();
		onLoadLevel (levelNumber);
	}

	/// <summary>
	/// Lerps the field of view to newFOV over fovSpeed seconds; Lerp clamps at 1, so it lands
	/// exactly on the target.
	/// </summary>
	IEnumerator changeFOV (float newFOV)
	{
		float phaseStartTime = Time.time;
		float startFOV = cam.fieldOfView;

		while (cam.fieldOfView != newFOV) {
			float fracJourney = (Time.time - phaseStartTime) / fovSpeed; 
			cam.fieldOfView = Mathf.Lerp (startFOV, newFOV, fracJourney);
			yield return null;
		}
	}

	/// <summary>
	/// Activates the panel at once, waits waitTime seconds, then lerps alpha over transTime from
	/// its value at that moment; panels ending at 0 are deactivated.
	/// </summary>
	IEnumerator fadeUI (UIPanel pan, float newAlpha, float transTime, float waitTime)
	{
		pan.gameObject.SetActive (true);

		yield return new WaitForSeconds (waitTime);


		float phaseStartTime = Time.time;
		float startAlpha = pan.alpha;

		while (pan.alpha != newAlpha) {
			float fracJourney = (Time.time - phaseStartTime) / transTime; 
			pan.alpha = Mathf.Lerp (startAlpha, newAlpha, fracJourney);
			yield return null;
		}

		if (newAlpha == 0)
			pan.gameObject.SetActive (false);

	}

}
