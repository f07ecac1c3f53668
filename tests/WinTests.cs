/*
 * Tests for finishing a level: the LevelEnd trigger, the win menu's timed count-up, medals and
 * saved records, going on to the next level or the store, loading levels, sharing a run, and
 * reading the save back. Most tests build a scene with Win, which stores the menu, end box and
 * ball in fields. They then drive a finish with Run and reset it with Respawn. Saved reads a level
 * record by number from persistantDataManager. Host advances frames and collisions, and several
 * checks depend on exact frame counts for timed effects.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class WinTests : Kit
{
	/// <summary>
	/// Win sets these. The tests that skip Win assign end and ball themselves. Run and Respawn read
	/// them, so a scene must exist before either is called.
	/// </summary>
	UIWinMenu menu;
	GameObject end, ball;

	/// <summary>A level as the game wires it: the core, a LevelEnd, the store script and the win menu (par 60).</summary>
	void Win (int index = 2, string name = "Tutorial", string next = "Leaving Town")
	{
		Level(() => {
			Core();
			end = Box("End");
			end.AddComponent<LevelEnd>();
			Make<InAppPurchaseMarble>("Store");
			LevelInfo info = Object.FindObjectOfType<LevelInfo>();
			// Par 60 is the mark the medal tests measure against. 20.25 s with all 3 pickups gives
			// gold, 30.5 s with 2 gives silver, and 90.75 s gives bronze.
			info.parTime = 60;
			info.levelName = name;
			info.nextLevel = next;
			GameObject icon = Host.Asset("Icon");
			icon.AddComponent<Animation>().clip = Host.Clip("Take 001", 1);
			menu = Make<UIWinMenu>("Win", m => {
				m.gameObject.AddComponent<UIPanel>();
				m.timeValue = Make<UILabel>("Time");
				m.note = Make<UILabel>("Note");
				m.nextLevelLabel = Make<UILabel>("Next");
				m.collectableTable = Make<UITable>("Table");
				m.background = Make<TweenColor>("Back");
				m.levelComplete = new GameObject("Complete").transform;
				m.goldLabelPrefab = Host.Asset("Gold");
				m.silverLabelPrefab = Host.Asset("Silver");
				m.bronzeLabelPrefab = Host.Asset("Bronze");
				m.goldMaterial = new Material();
				m.silverMaterial = new Material();
				m.bronzeMaterial = new Material();
				m.collectableIconPrefab = icon;
				m.unacquiredCollectableIconPrefab = Host.Asset("Empty");
				m.bannerMesh = new Mesh();
				// One banner renderer; tests read Banners[0].sharedMaterial to see which medal
				// material was applied.
				m.Banners = new List<Renderer> { Make<MeshRenderer>("Banner", r => { r.gameObject.AddComponent<MeshFilter>(); r.gameObject.AddComponent<MegaModifyObject>(); }) };
			});
		}, index, name);
		// Player.gameObject is read only after a frame has run, as in every test here that builds
		// a level with Core.
		Host.Frame();
		ball = Player.gameObject;
	}

	/// <summary>A run of that time and pickups (of 3) ends in the LevelEnd, and the count-up ends.</summary>
	void Run (float time, int got)
	{
		Player.levelTime = time;
		Player.collectables = got;
		Player.totalCollectables = 3;
		// The second test shows the time label is not final 10 frames after entering but is after
		// 60, so Run waits 60 frames for the count-up to finish.
		Enter(ball, end);
		Host.Frames(60);
	}

	void Respawn ()
	{
		// Respawn empties the collectable table and the medal label and restores the ball, so the
		// next Run starts from a clean menu.
		Messenger<GameObject>.Broadcast("Respawn", ball);
		Host.Frame();
	}

	static Level Saved (int number) { return persistantDataManager.findLevel(number); }

	[Fact]
	public void LevelEndWinsOncePerLifePausesTheBallAndFadesTheBuses ()
	{
		int wins = 0;
		System.Action won = () => wins++;
		Messenger.AddListener("LevelComplete", won);
		Level(() => { Core(); end = Box("End"); end.AddComponent<LevelEnd>(); });
		Host.Frame();
		ball = Player.gameObject;
		MasterAudio audio = Object.FindObjectOfType<MasterAudio>();
		// A plain collision does not count while the LevelEnd is trigger-only. Enter counts once,
		// and a second Enter in the same life adds nothing.
		Host.Collide(ball, end, ContactPhase.Enter);
		Assert.Equal(0, wins);
		Enter(ball, end);
		Enter(ball, end);
		Assert.Equal(1, wins);
		// At 50 frames the Environment bus is halfway faded and the ball still moves. By 101
		// frames the ball is kinematic, parented to the end, and Game FX is near silent.
		Host.Frames(50);
		Assert.Equal(0.5f, audio.BusVolume("Environment"), 1);
		Assert.False(ball.rigidbody.isKinematic);
		Host.Frames(51);
		Assert.True(ball.rigidbody.isKinematic);
		Assert.Same(end.transform, ball.transform.parent);
		Assert.InRange(audio.BusVolume("Game FX"), 0f, 0.02f);
		Messenger<GameObject>.Broadcast("Respawn", ball);
		Assert.False(ball.rigidbody.isKinematic);
		Assert.Null(ball.transform.parent);
		Assert.Equal(1f, audio.BusVolume("Game FX"));
		Assert.Equal(1f, audio.BusVolume("Environment"));
		// After a respawn with trigger-only switched off, a plain collision wins again, taking the
		// count to 2.
		end.GetComponent<LevelEnd>().useTriggerOnly = false;
		Host.Collide(ball, end, ContactPhase.Enter);
		Assert.Equal(2, wins);
		// Messenger is static, so the listener is removed to keep this counter out of other tests.
		Messenger.RemoveListener("LevelComplete", won);
	}

	[Fact]
	public void TheWinMenuShowsTheRunSavesItOpensTheNextLevelAndClearsOnRespawn ()
	{
		Win();
		Host.Frames(49);
		// The run clock has advanced to 1 before the test overwrites the time, showing that it
		// ticks until the finish.
		Assert.Equal(1f, Player.levelTime, 3);
		Player.levelTime = 30.5f;
		Player.collectables = 2;
		Player.totalCollectables = 3;
		Enter(ball, end);
		Host.Frames(10);
		Assert.NotEqual("<cl> 0:30.500", menu.timeValue.text);
		Host.Frames(50);
		Assert.Equal("<cl> 0:30.500", menu.timeValue.text);
		Assert.Equal(30.5f, Player.levelTime);
		Transform table = menu.collectableTable.transform;
		// 2 of 3 pickups gives two acquired icons followed by one empty slot, in that order.
		Assert.Equal(new[] { "Icon(Clone)", "Icon(Clone)", "Empty(Clone)" }, Enumerable.Range(0, table.childCount).Select(i => table.GetChild(i).name));
		Assert.Equal(levelStatus.silver, Player.levelStatus);
		Assert.Same(menu.silverMaterial, menu.Banners[0].sharedMaterial);
		Assert.Equal("Silver(Clone)", menu.levelComplete.GetChild(0).name);
		// With no earlier record, the first finish counts as a new best.
		Assert.Equal("Congratulations New Best Time!", menu.note.text);
		Level level = Saved(2);
		Assert.Equal(("Tutorial", 30.5f, 2, levelStatus.silver), (level.levelName, level.time, level.collectables, level.status));
		// Winning creates the next level's record, still uncompleted.
		Assert.Equal(levelStatus.uncompleted, persistantDataManager.findLevel("Leaving Town").status);
		Respawn();
		Assert.Equal(0, table.childCount);
		Assert.Equal(0, menu.levelComplete.childCount);
		// Index 3 is registered under the next level's name so that TriggerNextLevel has a scene
		// to load.
		Host.AddLevel(3, "Leaving Town", () => { });
		Messenger.Broadcast("TriggerNextLevel");
		Host.Frame();
		Assert.Equal(3, Application.loadedLevel);
	}

	[Fact]
	public void EachMedalFollowsParAndCollectables ()
	{
		Win();
		// Each tuple holds a time, pickups of 3, the expected status, the banner material and the
		// label prefab name. The runs go from worst to best so that each one also replaces the
		// saved record.
		var runs = new[] { (90.75f, 3, levelStatus.bronze, menu.bronzeMaterial, "Bronze"), (30.5f, 2, levelStatus.silver, menu.silverMaterial, "Silver"), (20.25f, 3, levelStatus.gold, menu.goldMaterial, "Gold") };
		foreach (var (time, got, status, material, label) in runs) {
			Run(time, got);
			Assert.Equal(status, Player.levelStatus);
			Assert.Same(material, menu.Banners[0].sharedMaterial);
			Assert.Equal(label + "(Clone)", menu.levelComplete.GetChild(0).name);
			Assert.Equal(status, Saved(2).status);
			Respawn();
		}
	}

	[Fact]
	public void ASlowerSecondRunKeepsTheBestAndOpensTheNextLevelOnce ()
	{
		Win();
		Run(20.25f, 3);
		Respawn();
		// A slower run still sets Player.levelStatus to bronze, but the note and saved record keep
		// the earlier 20.25 s gold.
		Run(90.75f, 1);
		Assert.Equal(levelStatus.bronze, Player.levelStatus);
		Assert.Equal("Previous Best Time 0:20.250", menu.note.text);
		Level level = Saved(2);
		Assert.Equal((20.25f, 3, levelStatus.gold), (level.time, level.collectables, level.status));
		// Repeated wins update records in place rather than adding duplicates.
		Assert.Single(persistantDataManager.gameData.levels, l => l.levelNumber == 2);
		Assert.Single(persistantDataManager.gameData.levels, l => l.levelName == "Leaving Town");
	}

	[Fact]
	public void ATrialWinFromLevel7OpensNoLevelAndAsksTheStore ()
	{
		// Level 7 is the trial's last level. Winning it offers the store, creates no record for
		// the next level, and TriggerNextLevel stays on 7 and logs the refusal.
		Win(7, "No Bridge For You", "Graveyard Depths");
		Run(90.75f, 0);
		Assert.Equal("Get Full Version", menu.nextLevelLabel.text);
		// findLevel gives a record with an empty name when none is saved.
		Assert.Equal("", persistantDataManager.findLevel("Graveyard Depths").levelName);
		Assert.Equal(levelStatus.bronze, Saved(7).status);
		Messenger.Broadcast("TriggerNextLevel");
		Host.Frame();
		Assert.Equal(7, Application.loadedLevel);
		Assert.Contains(Host.log, l => l.Contains("not purchased"));
	}

	[Fact]
	public void LoadStopsTheMixerLoadsByNameOrNumberAndClearsThePlayer ()
	{
		Host.AddLevel(3, "Leaving Town", () => { });
		Level(() => Make<MasterAudio>("Audio"));
		SoundGroupVariation sound = MasterAudio.PlaySound("Boom").ActingVariation;
		MasterAudio.SetBusVolumeByName("Game FX", 0);
		Player.levelTime = 5;
		Player.gameObject = ball = new GameObject("Ball");
		// Loading by name stops playing sounds, resets the Game FX bus to 1 and clears the Player
		// time and ball at once. The scene itself changes one frame later.
		Load.Level("Leaving Town");
		Assert.False(sound.audio.isPlaying);
		Assert.Equal(1f, Object.FindObjectOfType<MasterAudio>().BusVolume("Game FX"));
		Assert.Equal((0f, null), (Player.levelTime, Player.gameObject));
		Host.Frame();
		Assert.Equal(3, Application.loadedLevel);
		Load.Level(2);
		Host.Frame();
		Assert.Equal(2, Application.loadedLevel);
	}

	[Fact]
	public void LevelEndLoadLevelLoadsItsLevelOnAnyContact ()
	{
		Host.AddLevel(1, "Main Menu", () => { });
		Level(() => end = Make<LevelEndLoadLevel>("End").gameObject);
		Host.Collide(end, Box("Rock"), ContactPhase.Enter);
		Host.Frame();
		Assert.Equal(1, Application.loadedLevel);
	}

	[Fact]
	public void ShareFacebookPostsTheRun ()
	{
		Level(() => end = Make<ShareFacebook>("Share").gameObject);
		Host.Frame();
		Player.levelTime = 65.25f;
		Player.collectables = 3;
		Player.totalCollectables = 5;
		Player.levelStatus = levelStatus.gold;
		Host.Click(end);
		// 65.25 s is shown as 1:05.250, with minutes, two-digit seconds and milliseconds.
		Assert.Equal("Level 2: Tutorial - Finished in 1:05.250 with 3 of 5 collectables, gold medal", FB.posts.Last());
	}

	[Fact]
	public void WhatARunSavesANewProcessReads ()
	{
		Win();
		Run(20.25f, 3);
		// Clearing gameData makes the next access read the save from disk, standing in for a new
		// process.
		persistantDataManager.gameData = null;
		Level level = persistantDataManager.findLevel("Tutorial");
		Assert.Equal((2, 20.25f, 3, levelStatus.gold), (level.levelNumber, level.time, level.collectables, level.status));
		// The saved file also holds the unlocked next level as record 3.
		Assert.Equal("Leaving Town", Saved(3).levelName);
	}

	[Fact]
	public void AMissingOrBrokenSaveGivesNewData ()
	{
		// The first pass reads with no save. The second writes a real save, changes music to 0.5,
		// then corrupts every file, so the defaults must come from the failed read.
		foreach (bool broken in new[] { false, true }) {
			if (broken) {
				persistantDataManager.gameData.music = 0.5f;
				persistantDataManager.saveData();
				foreach (string file in Directory.GetFiles(Application.persistentDataPath)) File.WriteAllText(file, "<broken");
			}
			persistantDataManager.gameData = null;
			PersistantData data = persistantDataManager.gameData;
			Assert.Equal((1f, 1f, 1f, "Cats Eye 1"), (data.music, data.soundFX, data.graphics, data.selectedMarble));
			Level first = Assert.Single(data.levels);
			Assert.Equal(("Tutorial", 2, levelStatus.uncompleted), (first.levelName, first.levelNumber, first.status));
		}
	}
}
