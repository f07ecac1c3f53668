// The start: it does the host's part (what the Unity player does: load the levels it is given and run
// frames) and the part of a player who tries the game as a new user would: the menu's map, level 2, and a
// roll past a pad and its lift and a collectable to the goal. The save goes to a folder of its own, so a
// second run shows the first run's best time in the level select.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// The fields hold the scene objects that the level builders make, so that Play can click and watch
/// them. A builder runs only when the host loads its level, so these fields are set only once that
/// level has loaded.
/// </summary>
static class Program
{
	/// <summary>
	/// Tutorial fills triggers with the objects whose contacts Contacts delivers. touching holds
	/// those the ball is inside now, so each Enter is sent once and an Exit only ever follows an
	/// Enter.
	/// </summary>
	static readonly List<GameObject> triggers = new List<GameObject>(), touching = new List<GameObject>();
	static GameObject mapButton, levelButton, playButton;
	static LevelSelect levelSelect;
	static Transform lift;
	static GameObject floor;

	static int Main ()
	{
		// This has to be set before anything reads persistantDataManager.gameData, because the
		// save file path is built from it; keeping the save beside the binary is what lets a later
		// run read this run's best time.
		Application.persistentDataPath = Path.Combine(AppContext.BaseDirectory, "save");
		// Each level number gets a name and a builder that makes its objects on load; Play starts
		// level 0 and then waits for levels 1 and 2 to load.
		Host.AddLevel(0, "Start", () => new GameObject("Start").AddComponent<DownloadObbExample>());
		Host.AddLevel(1, "Main Menu", Menu);
		Host.AddLevel(2, "Tutorial", Tutorial);
		try {
			Play();
			return 0;
		} catch (Exception e) {
			Console.WriteLine("FAILED: " + e.Message);
			return 1;
		}
	}

	static void Play ()
	{
		Host.Start(0);
		Run("the start waits for its marble, then level 1 loads", () => Application.loadedLevel == 1, 200);
		Say("level loaded: " + Application.loadedLevel + " (" + Application.loadedLevelName + ")");
		Host.Frames(10);
		// mapButton was set by Menu when level 1 loaded.
		Host.Click(mapButton);
		Run("the map opens", () => Object.FindObjectOfType<MenuCameraAnimator>().mapMode, 10);
		// Host.Frames runs frames without Contacts, which only Run calls, so no trigger contacts
		// are delivered during these frames.
		Host.Frames(100);
		Host.Click(levelButton);
		Host.Frames(20);
		Say("level select: \"" + levelSelect.description.text + "\", par " + levelSelect.parTimeValue.text + ", best time "
			+ levelSelect.bestTimeValue.text + ", " + levelSelect.playLabel.text + (levelSelect.playButton.isEnabled ? " (enabled)" : " (disabled)"));
		Host.Click(playButton);
		Run("the screen fades out and level 2 loads", () => Application.loadedLevel == 2, 200);
		Say("level loaded: " + Application.loadedLevel + " (" + Application.loadedLevelName + ")");
		Run("the ball spawns", () => Player.gameObject != null, 10);
		GameObject ball = Player.gameObject;
		// The ground contact is delivered once here, with its point at the origin and its normal
		// up, because Contacts handles only the objects in triggers.
		Host.Collide(ball, floor, ContactPhase.Enter, Vector3.zero, Vector3.up);
		Input.acceleration = new Vector3(0f, 1f, 0f);
		Say("the phone tilts forward; ball at " + ball.transform.position);
		Run("the ball presses the pad", () => Object.FindObjectOfType<ButtonPad>().isPressed, 500);
		Say("pad pressed: ball at " + ball.transform.position + ", lift at " + lift.position);
		Run("the ball picks the collectable", () => Player.collectables == 1, 500);
		Say("collectables: " + Player.collectables + " of " + Player.totalCollectables + "; ball at " + ball.transform.position + ", lift at " + lift.position);
		Run("the ball reaches the goal", () => Player.levelStatus != levelStatus.uncompleted, 500);
		Say("goal reached after " + Player.levelTime.ToString("0.00") + " s; ball at " + ball.transform.position);
		// The lift's EndPosition has y 3, so this waits until it is within float error of the top.
		Run("the lift rides up", () => lift.position.y > 2.99f, 500);
		Say("lift at the top: " + lift.position);
		Host.Frames(150);
		UIWinMenu win = Object.FindObjectOfType<UIWinMenu>();
		Say("win menu: time " + win.timeValue.text + ", medal " + Player.levelStatus + ", \"" + win.note.text + "\"");
		// If the save has no level 2, findLevel gives a fresh Level with an empty name,
		// uncompleted and float.MaxValue as its time.
		Level saved = persistantDataManager.findLevel(2);
		Say("best time saved: " + saved.time.ToString("0.000") + " s, status " + saved.status + "; ball at rest: " + ball.rigidbody.isKinematic);
	}

	static void Say (string line) { Console.WriteLine("* " + line); }

	/// <summary>Runs frames until the step is done, delivering the contacts that physics would find.</summary>
	static void Run (string step, Func<bool> done, int maxFrames)
	{
		// done is checked before each frame and Contacts runs after each frame, so this runs at
		// most maxFrames frames; done is checked once more afterwards because the last frame may
		// finish the step.
		for (int i = 0; i < maxFrames && !done(); i++, Contacts())
			Host.Frame();
		if (!done()) throw new Exception(step);
		Say(step + " (" + Time.time.ToString("0.00") + " s)");
	}

	static void Contacts ()
	{
		GameObject ball = Player.gameObject;
		if (ball == null) return;
		foreach (GameObject t in triggers) {
			// A destroyed trigger compares equal to null and counts as far. For example, the ball
			// at z 5.3 is 0.7 from the collectable at z 6, which is under 0.75, so it counts as
			// near.
			bool near = t != null && Vector3.Distance(ball.transform.position, t.transform.position) < 0.75f;
			if (near && !touching.Contains(t)) {
				touching.Add(t);
				Host.Trigger(ball, t, ContactPhase.Enter);
			} else if (!near && touching.Remove(t) && t != null) {
				Host.Trigger(ball, t, ContactPhase.Exit);
			}
		}
	}

	static T Make<T> (string name, Vector3 position = default(Vector3)) where T : Component
	{
		var go = new GameObject(name);
		go.transform.position = position;
		return go.AddComponent<T>();
	}

	/// <summary>A part of a prefab: an asset under its parent.</summary>
	static T Part<T> (GameObject parent, string name) where T : Component
	{
		// The asset may already carry the component, in which case that one is returned and no
		// second one is added.
		GameObject go = Host.Asset(name);
		go.transform.parent = parent.transform;
		return go.GetComponent<T>() ?? go.AddComponent<T>();
	}

	static T Under<T> (Transform parent, string name) where T : Component
	{
		var go = new GameObject(name);
		go.transform.parent = parent;
		// For Transform, GetComponent gives the new object's own transform, so Under<Transform>
		// and Part<Transform> give the child itself.
		return go.GetComponent<T>() ?? go.AddComponent<T>();
	}

	/// <summary>The UI of every scene holds the fader.</summary>
	static GameObject UIPrefab ()
	{
		GameObject ui = Host.Asset("UI");
		UIPanel cover = ui.AddComponent<UIPanel>();
		// The panel starts clear, so the scene begins uncovered; FadeOut lerps it from here to 1.
		cover.alpha = 0;
		ui.AddComponent<ScreenFader>().panel = cover;
		return ui;
	}

	static Scene Scene (GameObject ui, GameObject camera)
	{
		Scene scene = Make<Scene>("Scene");
		scene.AudioPrefab = Host.Asset("Audio");
		scene.AudioPrefab.AddComponent<MasterAudio>();
		scene.UIPrefab = ui;
		scene.CameraPrefab = camera;
		return scene;
	}

	static void Menu ()
	{
		// The menu has no level camera, so null is passed for it.
		Scene(UIPrefab(), null);
		MenuCameraAnimator menu = Make<MenuCameraAnimator>("Menu Camera");
		menu.gameObject.AddComponent<Camera>();
		menu.gameObject.AddComponent<Animator>();
		menu.map2DMenu = Make<UIPanel>("Map");
		menu.trial2DMenu = Make<UIPanel>("Trial");
		menu.select2DMenu = Make<UIPanel>("Marble Select");
		menu.tributeLevelsMenu = Make<UIPanel>("Tributes");
		menu.outlineAnimation = Make<Animation>("Outline");
		menu.outlineAnimation.clip = Host.Clip("Outline", 0.5f);
		menu.marbleSelect = Make<UICenterOnChild>("Marbles");
		menu.outlineAnimation.gameObject.AddComponent<CheckMarbleSelection>().marbleSelect = menu.marbleSelect;
		MarbleInfo marble = Under<MarbleInfo>(menu.marbleSelect.transform, "Cats Eye");
		// This name equals PersistantData's default selectedMarble, so CheckMarbleSelection can
		// match this marble by its prefab's name.
		marble.prefab = Resources.Load<GameObject>("Cats Eye 1");
		marble.levelUnlock = "Tutorial";
		marble.unlockStatus = levelStatus.bronze;
		marble.lockLabel = Make<UILabel>("Lock");
		Under<Spin>(marble.transform, "Spin");
		levelSelect = Make<LevelSelect>("Level Select");
		levelSelect.gameObject.AddComponent<UIPanel>().alpha = 0;
		levelSelect.description = Make<UILabel>("Description");
		levelSelect.parTimeValue = Make<UILabel>("Par Time");
		levelSelect.bestTimeValue = Make<UILabel>("Best Time");
		levelSelect.prizeContainer = new GameObject("Prize").transform;
		levelSelect.playButton = Make<UIButton>("Play");
		levelSelect.playButton.onClick.Add(levelSelect.onPlay);
		levelSelect.playLabel = Make<UILabel>("Play Label");
		levelSelect.mapMenu = menu;
		levelSelect.panels = new List<UIPanel> { menu.map2DMenu };
		menu.levelSelect = levelSelect;
		playButton = levelSelect.playButton.gameObject;

		LoadOptions options = Make<LoadOptions>("Options");
		options.music = Make<UISlider>("Music");
		options.soundFX = Make<UISlider>("Sound FX");
		options.graphics = Make<UISlider>("Graphics");
		Make<InAppPurchaseMarble>("Store");
		// checkFlag shows the flag only when findLevel(2) has a name, and loadData puts level 2 in
		// a new save, so the flag is shown even on a first run.
		FlagModifier flag = Make<FlagModifier>("Flag 2");
		flag.levelName = "Tutorial";
		flag.levelNumber = 2;
		flag.gameObject.AddComponent<MeshRenderer>();
		OnButtonPress map = Make<OnButtonPress>("Map Button");
		map.eventString = "TriggerMap";
		mapButton = map.gameObject;
		OnButtonPressInt level = Make<OnButtonPressInt>("Level 2 Button");
		level.eventString = "LevelSelect";
		level.id = 2;
		levelButton = level.gameObject;
	}

	static void Tutorial ()
	{
		GameObject camera = Host.Asset("Camera");
		camera.AddComponent<Camera>();
		camera.AddComponent<CameraFollow>();
		// CameraFollow keeps this position's offset from the point that the spawn message gives.
		camera.transform.position = new Vector3(0, 3, -5);
		Scene(WinUI(), camera);
		LevelInfo info = Make<LevelInfo>("Level Info");
		info.levelName = "Tutorial";
		info.nextLevel = "Leaving Town";
		// This is the same LevelInformation entry that loadData uses to open level 2 in a new
		// save.
		info.parTime = LevelInformation.data[2].parTime;
		// The box is centred at (0, -0.5, 5) and sized 4 × 1 × 20, so its top is at y 0 and it
		// spans x -2 to 2 and z -5 to 15; that covers the spawn point, the pad at z 3, the
		// collectable at z 6 and the goal at z 10.
		BoxCollider ground = Make<BoxCollider>("Floor", new Vector3(0, -0.5f, 5));
		ground.size = new Vector3(4, 1, 20);
		ground.tag = "Ground";
		floor = ground.gameObject;
		GameObject ballPrefab = Host.Asset("Ball");
		ballPrefab.tag = "Ball";
		ballPrefab.AddComponent<Rigidbody>().useGravity = false;
		ballPrefab.AddComponent<SphereCollider>();
		ballPrefab.AddComponent<RollBall>();
		SpawnPoint spawn = Make<SpawnPoint>("Spawn Point");
		spawn.ballPrefab = ballPrefab;
		ButtonPad pad = Make<ButtonPad>("Pad", new Vector3(0, 0, 3));
		pad.button = Under<Transform>(pad.transform, "Button");
		pad.id = 1;
		// The lift's x of 2 puts it beside the ball's path, and it is not in triggers. Its
		// controlID of 1 matches pad.id, and its EndPosition y of 3 is what Play waits for.
		Lift rider = Make<Lift>("Lift", new Vector3(2, 0, 3));
		rider.gameObject.AddComponent<Rigidbody>().isKinematic = true;
		rider.controlID = 1;
		rider.EndPosition = new Vector3(2, 3, 3);
		rider.waitTime = 1;
		lift = rider.transform;
		Collectable gem = Make<Collectable>("Collectable", new Vector3(0, 0, 6));
		gem.gameObject.AddComponent<SphereCollider>().isTrigger = true;
		Under<MeshRenderer>(gem.transform, "Gem");
		LevelEnd goal = Make<LevelEnd>("Goal", new Vector3(0, 0, 10));
		goal.gameObject.AddComponent<BoxCollider>().isTrigger = true;
		// Only these three get contacts from Contacts, in the order the ball meets them along z:
		// 3, 6 and 10.
		triggers.AddRange(new[] { pad.gameObject, gem.gameObject, goal.gameObject });
	}

	/// <summary>The level's UI: the fader and the win menu, with the parts and prefabs it shows.</summary>
	static GameObject WinUI ()
	{
		GameObject ui = UIPrefab();
		UIWinMenu win = ui.AddComponent<UIWinMenu>();
		win.timeValue = Part<UILabel>(ui, "Time");
		win.note = Part<UILabel>(ui, "Note");
		win.nextLevelLabel = Part<UILabel>(ui, "Next Level");
		win.collectableTable = Part<UITable>(ui, "Collectables");
		win.background = Part<TweenColor>(ui, "Background");
		win.levelComplete = Part<Transform>(ui, "Level Complete");
		win.goldLabelPrefab = Host.Asset("Gold");
		win.silverLabelPrefab = Host.Asset("Silver");
		win.bronzeLabelPrefab = Host.Asset("Bronze");
		// The list is empty, so the win menu has no banner renderers to act on.
		win.Banners = new List<Renderer>();
		win.collectableIconPrefab = Host.Asset("Collectable Icon");
		win.collectableIconPrefab.AddComponent<Animation>().clip = Host.Clip("Take 001", 1);
		win.unacquiredCollectableIconPrefab = Host.Asset("Missed Collectable Icon");
		return ui;
	}
}
