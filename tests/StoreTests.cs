/*
 * Checks the InAppPurchaseMarble store and when the full version counts. Asked counts logged
 * refusals for Full, which the store registers at index 0. Data stands for the save data, as in
 * the menu tests, and a saved full version counts only with this device's
 * SystemInfo.deviceUniqueIdentifier.
 */
using System;
using System.Collections.Generic;
using Reign;
using UnityEngine;
using Xunit;

public class StoreTests : Kit
{
	const string Full = "marblemountain_full";
	static PersistantData Data => persistantDataManager.gameData;
	static void Buy () => new GameObject("Buy").AddComponent<MenuBuyFullVersion>().menuBuyFullVersion();
	static int Asked () => Host.log.FindAll(l => l == "In-app purchase of " + Full + ": not purchased (no store here)").Count;

	[Fact]
	public void OneStoreStartsAndIsKeptAcrossLevels ()
	{
		Host.AddLevel(3, "Leaving Town", () => { });
		// Two stores are made, but only one is expected to survive, and that same object is still
		// there in level 3.
		Level(() => { Make<InAppPurchaseMarble>("Store"); Make<InAppPurchaseMarble>("Store"); }, 1, "Main Menu");
		Host.Frame();
		var store = Assert.Single(UnityEngine.Object.FindObjectsOfType<InAppPurchaseMarble>());
		Application.LoadLevel(3);
		Host.Frame();
		Assert.Same(store, Assert.Single(UnityEngine.Object.FindObjectsOfType<InAppPurchaseMarble>()));
		Assert.Equal(0, InAppPurchaseManager.MainInAppAPI.GetAppIndexForAppID(Full));
		Assert.False(InAppPurchaseMarble.fullVersion());
	}

	[Fact]
	public void UnpaidLevelsAboveSevenStayShut ()
	{
		Data.levels.Add(new Level("Graveyard Depths", 8));
		Host.AddLevel(8, "Graveyard Depths", () => Make<UIWinMenu>("Win", w => w.Banners = new List<Renderer>()));
		var m = MenuTests.Menu();
		// Three refusals are expected: this Buy, Play on level 8, whose label reads Get Full
		// Version, and TriggerNextLevel from level 8. Neither of the last two loads a new level.
		Buy();
		Messenger.Broadcast("TriggerMap");
		Host.RunUntil(() => m.map2DMenu.alpha == 1);
		Messenger<int>.Broadcast("LevelSelect", 8);
		Assert.Equal("Get Full Version", m.levelSelect.playLabel.text);
		m.levelSelect.onPlay();
		Host.Frames(50);
		Assert.Equal(1, Application.loadedLevel);
		Application.LoadLevel(8);
		Host.Frame();
		Messenger.Broadcast("TriggerNextLevel");
		Host.Frame();
		Assert.Equal(8, Application.loadedLevel);
		Assert.Equal(3, Asked());
		Assert.False(InAppPurchaseMarble.fullVersion() || Data.fullVersion);
	}

	[Fact]
	public void AFullVersionSavedOnAnotherDeviceDoesNotCount ()
	{
		Data.fullVersion = true;
		Data.deviceID = "another phone";
		Level(() => Make<InAppPurchaseMarble>("Store"));
		Host.Frame();
		Assert.False(InAppPurchaseMarble.fullVersion());
		Data.deviceID = SystemInfo.deviceUniqueIdentifier;
		Assert.True(InAppPurchaseMarble.fullVersion());
	}

	[Fact]
	public void APurchaseSavesTheFullVersionForThisDevice ()
	{
		int off = 0;
		Action heard = () => off++;
		Level(() => Make<InAppPurchaseMarble>("Store"));
		Host.Frame();
		Messenger.AddListener("DisableTrialPanel", heard);
		// Marking Full as purchased lets Buy succeed. The finally block unmarks it and drops the
		// listener even if Buy throws.
		InAppPurchaseManager.MainInAppAPI.TestOnlyMarkPurchased(Full);
		try {
			Buy();
		} finally {
			InAppPurchaseManager.MainInAppAPI.TestOnlyMarkPurchased(Full, false);
			Messenger.RemoveListener("DisableTrialPanel", heard);
		}
		// Clearing the cache shows the flag and device ID were saved, and DisableTrialPanel was
		// heard exactly once.
		persistantDataManager.gameData = null;
		Assert.True(Data.fullVersion && Data.deviceID == SystemInfo.deviceUniqueIdentifier && off == 1);
		Assert.True(InAppPurchaseMarble.fullVersion());
	}
}
