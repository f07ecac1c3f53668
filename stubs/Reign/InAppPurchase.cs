// Stand-in for the Reign plug-in's in-app purchase API, written from its callers in src/ (InAppPurchaseMarble,
// LevelSelect, UIWinMenu). There is no store here: it answers UNPAID. Nothing is purchased, Buy and Restore call
// back false. Only a test's own call to InAppPurchaseManager.MainInAppAPI.TestOnlyMarkPurchased may mark an id paid.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Reign
{
	public enum InAppPurchaseTypes { nonconsumable, consumable }

	public enum InAppPurchaseAPIs { None, Win8_MicrosoftStore, WP8_MicrosoftStore, BB10_BlackBerryWorld, iOS_AppleStore, Android_GooglePlay }

	public delegate void InAppPurchaseCreatedCallbackMethod (bool succeeded);
	public delegate void InAppPurchaseBuyCallbackMethod (string inAppID, bool succeeded);
	public delegate void InAppPurchaseRestoreCallbackMethod (string inAppID, bool succeeded);

	public class InAppPurchaseID
	{
		public string ID;
		public decimal Price;
		public string CurrencySymbol;
		public InAppPurchaseTypes Type;

		public InAppPurchaseID (string id, decimal price, string currencySymbol, InAppPurchaseTypes type)
		{
			ID = id;
			Price = price;
			CurrencySymbol = currencySymbol;
			Type = type;
		}
	}

	public class InAppPurchaseDesc
	{
		public bool Testing;
		public InAppPurchaseID[] Editor_InAppIDs;
		public InAppPurchaseAPIs Win8_InAppPurchaseAPI, WP8_InAppPurchaseAPI, BB10_InAppPurchaseAPI, iOS_InAppPurchaseAPI, Android_InAppPurchaseAPI;
		public InAppPurchaseID[] Win8_MicrosoftStore_InAppIDs, WP8_MicrosoftStore_InAppIDs, BB10_BlackBerryWorld_InAppIDs;
		public InAppPurchaseID[] iOS_AppleStore_InAppIDs, Android_GooglePlay_InAppIDs, Android_Amazon_InAppIDs;
		public string iOS_AppleStore_SharedSecretKey, Android_GooglePlay_Base64Key;
	}

	public class InAppPurchaseAPI
	{
		readonly HashSet<string> purchased = new HashSet<string> ();
		internal InAppPurchaseDesc desc;

		internal InAppPurchaseAPI () { }

		public bool IsPurchased (string inAppID) { return inAppID != null && purchased.Contains (inAppID); }

		public int GetAppIndexForAppID (string inAppID)
		{
			if (desc == null || desc.Editor_InAppIDs == null) return -1;
			return Array.FindIndex (desc.Editor_InAppIDs, i => i != null && i.ID == inAppID);
		}

		string IDAt (int appIndex)
		{
			InAppPurchaseID[] ids = desc != null ? desc.Editor_InAppIDs : null;
			if (ids == null || ids.Length == 0) return null;
			return (appIndex >= 0 && appIndex < ids.Length ? ids [appIndex] : ids [0]).ID;
		}

		public void Buy (int appIndex, InAppPurchaseBuyCallbackMethod purchasedCallback)
		{
			string id = IDAt (appIndex);
			Debug.Log ("In-app purchase of " + id + ": " + (IsPurchased (id) ? "purchased" : "not purchased (no store here)"));
			if (purchasedCallback != null) purchasedCallback (id, IsPurchased (id));
		}

		public void Restore (InAppPurchaseRestoreCallbackMethod restoreCallback)
		{
			string id = IDAt (0);
			if (restoreCallback != null) restoreCallback (id, IsPurchased (id));
		}

		/// <summary>For tests only: marks the id purchased, as if the store had sold it, or unmarks it. Nothing else can.</summary>
		public void TestOnlyMarkPurchased (string inAppID, bool paid = true)
		{
			if (paid) purchased.Add (inAppID);
			else purchased.Remove (inAppID);
		}
	}

	public static class InAppPurchaseManager
	{
		public static readonly InAppPurchaseAPI MainInAppAPI = new InAppPurchaseAPI ();

		public static void Init (InAppPurchaseDesc desc, InAppPurchaseCreatedCallbackMethod createdCallback)
		{
			MainInAppAPI.desc = desc;
			if (createdCallback != null) createdCallback (true);
		}
	}
}
