/*
 * Drives the main menu scene through its buttons, broadcasts and simulated input. Menu builds the
 * camera animator, the menu panels, the marble select and the level select inside level 1, runs
 * one frame, and returns the animator so each test can work from it. Press makes an OnButtonPress
 * whose eventString is the object's name and clicks it, so the string passed is the event fired.
 * Host.Frame and Host.RunUntil advance time until fades settle. Saved clears
 * persistantDataManager.gameData before reading it back, which the tests treat as reading what was
 * stored.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class MenuTests : Kit
{
	/// <summary>
	/// Panels start hidden at alpha 0, so an assertion that an alpha is 1 means the menu faded that
	/// panel in.
	/// </summary>
	static UIPanel P (string name) => Make<UIPanel>(name, p => p.alpha = 0);
	static UILabel L () => new GameObject("Label").AddComponent<UILabel>();
	static void Press (string e) => Host.Click(Make<OnButtonPress>(e, b => b.eventString = e).gameObject);
	static PersistantData Data => persistantDataManager.gameData;
	/// <summary>
	/// Clearing the cache first makes the next read of Data come from persistantDataManager again,
	/// rather than from the object the test has just changed.
	/// </summary>
	static PersistantData Saved () { persistantDataManager.gameData = null; return Data; }

	// The menu: store, fader, camera, panels, marble and level select.
	internal static MenuCameraAnimator Menu (Action<MenuCameraAnimator> more = null)
	{
		MenuCameraAnimator m = null;
		Level(() => {
			Make<InAppPurchaseMarble>("Store");
			Make<ScreenFader>("UI", f => f.panel = P("Fade"));
			m = new GameObject("Camera", typeof(Animator), typeof(Camera)).AddComponent<MenuCameraAnimator>();
			m.map2DMenu = P("M"); m.trial2DMenu = P("T"); m.select2DMenu = P("S"); m.tributeLevelsMenu = P("R");
			m.marbleSelect = Make<UICenterOnChild>("Marbles");
			var a = m.outlineAnimation = Make<CheckMarbleSelection>("Outline", c => c.marbleSelect = m.marbleSelect).gameObject.AddComponent<Animation>();
			a.clip = Host.Clip("Outline", 1);
			m.touchMultiplier = Screen.height;
			var s = m.levelSelect = P("Level").gameObject.AddComponent<LevelSelect>();
			s.description = L(); s.parTimeValue = L(); s.bestTimeValue = L(); s.playLabel = L();
			s.playButton = s.gameObject.AddComponent<UIButton>();
			s.prizeContainer = s.transform; s.mapMenu = m; s.panels = new List<UIPanel> { m.map2DMenu };
			// The extra setup runs inside the level build, so anything it adds is there for the
			// level's first frame.
			more?.Invoke(m);
		}, 1, "Main Menu");
		Host.Frame();
		return m;
	}

	/// <summary>
	/// An empty unlock name with locked set to false gives a marble that is open from the start.
	/// Otherwise unlock names the level whose completion should open the marble.
	/// </summary>
	static MarbleInfo Marble (Transform parent, string name, string unlock, bool locked = true)
	{
		var i = Make<MarbleInfo>(name, x => { x.prefab = Host.Asset(name); x.levelUnlock = unlock; x.locked = locked; x.lockLabel = x.gameObject.AddComponent<UILabel>(); });
		i.transform.parent = parent;
		new GameObject("Spin").AddComponent<Spin>().transform.parent = i.transform;
		return i;
	}

	[Fact]
	public void ScreensFollowTheirButtonsAndTheMapScrolls ()
	{
		var m = Menu();
		var anim = m.GetComponent<Animator>();
		var cam = m.camera;
		Assert.False(anim.GetBool("Tributes"));
		// Each name maps to an animator bool by adding To and dropping Menu. For example,
		// TriggerOptionsMenu sets ToOptions and TriggerMainMenu sets ToMain.
		foreach (string t in new[] { "OptionsMenu", "HighScore", "MainMenu" }) {
			Press("Trigger" + t);
			Assert.True(anim.GetBool("To" + t.Replace("Menu", "")));
		}
		Assert.True(Host.RunUntil(() => m.trial2DMenu.alpha == 1));
		Press("TriggerMap");
		Assert.True(anim.GetBool("ToMap"));
		Assert.True(Host.RunUntil(() => m.map2DMenu.alpha == 1 && !m.trial2DMenu.gameObject.activeSelf));
		// 36 degrees across in map mode
		Assert.Equal(36f, 2 * Mathf.Atan(Mathf.Tan(cam.fieldOfView * Mathf.Deg2Rad / 2) * cam.aspect) * Mathf.Rad2Deg, 2);
		// The assertion above turns the vertical field of view into a horizontal one,
		// 2·atan(tan(fov/2)·aspect). With touchMultiplier equal to Screen.height, a downward drag
		// of 0.01 is expected to read back as UpMap 0.01.
		Input.touches = new[] { new Touch { phase = TouchPhase.Moved, deltaPosition = new Vector2(0, -0.01f) } };
		Host.Frame();
		Assert.Equal(0.01f, anim.GetFloat("UpMap"), 4);
		// With no touches, a keyboard Vertical axis of -1 is expected to leave UpMap at 0.
		Input.touches = new Touch[0]; Input.SetAxis("Vertical", -1);
		Host.Frame();
		Assert.Equal(0, anim.GetFloat("UpMap"));
		// Escape leaves map mode. The map panel then hides and the field of view returns to 23.
		Input.PressKey(KeyCode.Escape);
		Host.Frame();
		Assert.False(m.mapMode);
		Assert.True(Host.RunUntil(() => !m.map2DMenu.gameObject.activeSelf && cam.fieldOfView == 23));
	}

	[Fact]
	public void TributesShowOnceLevel21IsWon ()
	{
		// A bronze on level 21 is enough: both the Tributes bool and the tributes panel turn on.
		Data.levels.Add(new Level("Into The Ziggurat", 21) { status = levelStatus.bronze });
		var m = Menu();
		Assert.True(m.GetComponent<Animator>().GetBool("Tributes") && m.tributeLevelsMenu.alpha == 1);
	}

	[Fact]
	public void OnlyAnUnlockedMarbleIsSaved ()
	{
		// A gold on Graveyard Depths opens Skull, which names that level as its unlock. Spiral
		// waits on The Tree, which has no entry, so it stays locked.
		Data.levels.Add(new Level("Graveyard Depths", 8) { status = levelStatus.gold });
		MarbleInfo a = null, b = null, c = null;
		var m = Menu(x => {
			var t = x.marbleSelect.transform;
			a = Marble(t, "Cats Eye 1", "", false);
			Host.Asset("Glass").transform.parent = a.prefab.transform;
			b = Marble(t, "Skull", "Graveyard Depths");
			c = Marble(t, "Spiral", "The Tree");
		});
		Assert.False(a.locked || a.lockLabel.enabled || b.locked || b.lockLabel.enabled);
		Assert.True(c.locked && c.lockLabel.enabled);
		var shown = a.GetComponentInChildren<Spin>().transform.GetChild(0);
		// The shown copy and its Glass child are both on layer 5, so the layer reaches below the
		// prefab's root.
		Assert.True(shown.gameObject.layer == 5 && shown.GetChild(0).gameObject.layer == 5);
		Press("TriggerMarbleSelect");
		Assert.Equal(a.gameObject, m.marbleSelect.centeredObject);
		Assert.Equal(1, m.outlineAnimation["Outline"].speed);
		Assert.True(Host.RunUntil(() => m.select2DMenu.alpha == 1));
		// Closing while centred on locked Spiral keeps map mode off and saves nothing. Closing on
		// unlocked Skull returns to the map, runs the outline backwards at speed -1 and saves the
		// name.
		m.marbleSelect.CenterOn(c.transform);
		Press("TriggerCloseMarbleSelect");
		Assert.False(m.mapMode);
		m.marbleSelect.CenterOn(b.transform);
		Press("TriggerCloseMarbleSelect");
		Assert.True(m.mapMode && m.outlineAnimation["Outline"].speed == -1);
		Assert.Equal("Skull", Saved().selectedMarble);
		// A saved marble that is not there: the select centres on the marble nearest its middle.
		Data.selectedMarble = "Old Marble";
		// Far sits one unit to the right and Near at the origin, so Near is the nearer one.
		Menu(x => { Marble(x.marbleSelect.transform, "Far", "", false).transform.position = Vector3.right; Marble(x.marbleSelect.transform, "Near", "", false); });
		Press("TriggerMarbleSelect");
		Press("TriggerCloseMarbleSelect");
		Assert.Equal("Near", Saved().selectedMarble);
	}

	[Fact]
	public void LevelSelectShowsALevelAndPlaysItAfterTheFade ()
	{
		Data.levels[0] = new Level("Tutorial", 2) { status = levelStatus.gold, time = 65.5f };
		Data.levels.Add(new Level("Leaving Town", 3));
		Host.AddLevel(2, "Tutorial", () => { });
		Host.AddLevel(3, "Leaving Town", () => { });
		Host.AddLevel(23, "credits final", () => { });
		var m = Menu();
		var s = m.levelSelect;
		Press("TriggerMap");
		Host.RunUntil(() => m.map2DMenu.alpha == 1);
		// Level 4 has no save entry. It therefore reads Not Completed with its play button
		// disabled, and its prize is still placed at scale 250.
		Host.Click(Make<OnButtonPressInt>("4", b => { b.eventString = "LevelSelect"; b.id = 4; }).gameObject);
		Assert.Equal("Rolling Start 2:10.000 Not Completed", s.description.text + " " + s.parTimeValue.text + " " + s.bestTimeValue.text);
		Assert.False(s.playButton.isEnabled);
		Assert.Equal(Vector3.one * 250, s.prizeContainer.GetChild(0).localScale);
		Assert.True(Host.RunUntil(() => s.GetComponent<UIPanel>().alpha == 1 && m.map2DMenu.alpha == 0));
		s.onBack();
		Assert.True(Host.RunUntil(() => m.map2DMenu.alpha == 1 && s.prizeContainer.childCount == 0));
		Messenger<int>.Broadcast("LevelSelect", 2);
		// The gold time saved earlier, 65.5 seconds, shows as 1:05.500.
		Assert.True(s.bestTimeValue.text == "1:05.500" && s.playButton.isEnabled);
		// Counting FadeIn broadcasts lets the test check that Play fades once before loading.
		int fadeIn = 0; Action heard = () => fadeIn++;
		Messenger.AddListener("FadeIn", heard);
		var fade = Object.FindObjectOfType<ScreenFader>().panel;
		s.onPlay();
		Assert.True(Host.RunUntil(() => Application.loadedLevel == 2));
		Messenger.RemoveListener("FadeIn", heard);
		Assert.True(fade.alpha == 1 && fadeIn == 1); // loaded after the fade
		// Play: the first level not completed, or the highest once all are; credits: by name.
		Menu();
		Press("TriggerPlay");
		Assert.True(Host.RunUntil(() => Application.loadedLevel == 3));
		Data.levels.ForEach(l => l.status = levelStatus.gold);
		Menu();
		Press("TriggerPlay");
		Assert.True(Host.RunUntil(() => Application.loadedLevel == 3));
		Menu().onCredits();
		Assert.True(Host.RunUntil(() => Application.loadedLevelName == "credits final"));
	}

	[Fact]
	public void OptionsSetVolumesAndQuality ()
	{
		LoadOptions o = null;
		Data.music = 0.3f;
		Func<Action, UISlider> slider = h => Make<UISlider>("Slider", s => s.onChange.Add(h));
		Level(() => o = Make<LoadOptions>("Options", x => {
			x.music = slider(x.updateMusicVolume); x.soundFX = slider(x.updateSoundFXVolume); x.graphics = slider(x.updateGraphicSettings);
		}));
		Host.Frame();
		Assert.Equal(0.3f, o.music.value);
		Press("TriggerMainMenu"); // left untouched, the saved graphics 1 applies
		Assert.Equal("Rad", QualitySettings.names[QualitySettings.GetQualityLevel()]);
		o.music.value = 0.2f;
		o.soundFX.value = 0.4f;
		Assert.True(MasterAudio.PlaylistMasterVolume == 0.2f && MasterAudio.MasterVolumeLevel == 0.4f);
		string[] names = { "I Need a New Phone", "Good Enough", "Rad" };
		for (int i = 0; i < 3; i++) {
			// i / 2f gives 0, 0.5 and 1, which select the three quality names in order. This
			// leaves the slider at 1, which is why graphics is saved as 1.
			o.graphics.value = i / 2f;
			Assert.Equal(names[i], QualitySettings.names[QualitySettings.GetQualityLevel()]);
		}
		Press("TriggerMainMenu");
		var d = Saved();
		Assert.True(d.music == 0.2f && d.soundFX == 0.4f && d.graphics == 1);
		o.music.value = o.soundFX.value = 1; // shared: put back
	}

	[Fact]
	public void UnlockLevelsOpensFlagsAndMarbles ()
	{
		var f = new FlagModifier[2];
		MarbleInfo marble = null;
		Level(() => {
			for (int i = 0; i < 2; i++) {
				// levelNumber 2 + 6 * i gives flags for levels 2 and 8. Only level 2's flag shows
				// until UnlockLevels runs.
				f[i] = Make<FlagModifier>("Flag", x => { x.levelName = "L" + i; x.levelNumber = 2 + 6 * i; });
				f[i].gameObject.AddComponent<MeshRenderer>();
			}
			marble = Marble(null, "Skull", "Graveyard Depths");
		});
		Host.Frame();
		Assert.True(f[0].renderer.enabled && !f[1].renderer.enabled && marble.locked);
		Host.Click(Make<UnlockLevels>("Unlock").gameObject);
		Assert.True(f[1].renderer.enabled && !marble.locked);
		Assert.Equal("L1", Saved().levels[1].levelName);
	}

	[Fact]
	public void SceneBringsItsPrefabsAndOneAudio ()
	{
		GameObject audio = Host.Asset("Audio");
		audio.AddComponent<MasterAudio>();
		Scene s = null;
		Action scene = () => s = Make<Scene>("Scene", x => { x.CameraPrefab = Host.Asset("Cam"); x.AudioPrefab = audio; x.UIPrefab = Host.Asset("UI"); });
		// Both volumes are zeroed first, so the check below shows the scene set them back to 1.
		MasterAudio.PlaylistMasterVolume = MasterAudio.MasterVolumeLevel = 0;
		Level(scene);
		Host.Frame();
		// Three children: the camera, audio and UI prefabs, placed under the scene.
		Assert.Equal(3, s.transform.childCount);
		Assert.True(MasterAudio.PlaylistMasterVolume == 1 && MasterAudio.MasterVolumeLevel == 1);
		// This level already has its own MasterAudio, so the scene is expected not to add a second
		// one.
		Level(() => { Make<MasterAudio>("Audio"); scene(); });
		Assert.Single(Object.FindObjectsOfType<MasterAudio>());
	}

	[Fact]
	public void TheWebsiteOpensAndTheBoxTakesTheScreensShape ()
	{
		Host.Click(Make<OpenWebsite>("Web").gameObject);
		Assert.Contains("OpenURL http://www.studio.example", Host.log);
		UIWidget w = null;
		// Width follows height times aspect: at height 360 on a 16:9 screen, 360 × 16 / 9 gives
		// 640.
		Level(() => (w = Make<UIWidget>("Win", x => x.height = 360)).gameObject.AddComponent<LockToScreenSize>());
		Host.Frame();
		Assert.Equal((int)(360 * ((float)Screen.width / Screen.height)), w.width);
	}
}
