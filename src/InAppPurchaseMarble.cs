/*
 * Unlocks the game's full version through one non-consumable in-app purchase and remembers the
 * unlock in saved game data. Start keeps a single instance alive across scenes and initializes the
 * purchase manager. Its creation callback checks ownership and otherwise asks the store to restore
 * purchases. A MenuBuyFullVersion message starts a purchase. A successful buy or restore ends in
 * respondToFullVersion, which saves the flag with the device ID and broadcasts DisableTrialPanel.
 */
using UnityEngine;

using System;
using Reign;

public class InAppPurchaseMarble : MonoBehaviour
{
	public bool alwaysFullVersion;


	bool				waiting				= false;
	string[]			restoreInAppStatusText;
	string				formatedPriceText;
	
	void Awake()
	{
		Messenger.AddListener("MenuBuyFullVersion", buyFullVersion);
		// A TestFullVersion message reruns the same ownership check as manager creation, and its
		// bool argument is not used.
		Messenger<bool>.AddListener("TestFullVersion", createdCallback);
	}
	
	void OnDestroy()
	{
		Messenger.RemoveListener("MenuBuyFullVersion", buyFullVersion);
		Messenger<bool>.RemoveListener("TestFullVersion", createdCallback);
	}

	
	private static InAppPurchaseMarble Instance;
	void Start ()
	{
		// Only the first instance survives; it is kept across scene loads and is the one
		// fullVersion reads alwaysFullVersion from, while later copies destroy themselves.
		if(Instance != null)
		{
			Destroy(gameObject);
			return;
		}
		Instance = this;
		DontDestroyOnLoad(gameObject);

		InAppPurchaseID[] inAppIDs =
		new InAppPurchaseID[]
		{
			new InAppPurchaseID( "marblemountain_full", 2, "$", InAppPurchaseTypes.nonconsumable )
		};
		
		// One status slot per purchase ID, indexed by the app index that restoreAppsCallback looks
		// up.
		restoreInAppStatusText = new string[ inAppIDs.Length ];

		InAppPurchaseDesc inAppPurchaseDesc =
			new InAppPurchaseDesc()
				{
					Testing = true,
					
					Editor_InAppIDs = inAppIDs,
					
					Win8_InAppPurchaseAPI = InAppPurchaseAPIs.Win8_MicrosoftStore,
					Win8_MicrosoftStore_InAppIDs = inAppIDs,
					
					WP8_InAppPurchaseAPI = InAppPurchaseAPIs.WP8_MicrosoftStore,
					WP8_MicrosoftStore_InAppIDs = inAppIDs,
					
					BB10_InAppPurchaseAPI = InAppPurchaseAPIs.BB10_BlackBerryWorld,
					BB10_BlackBerryWorld_InAppIDs = inAppIDs,
					
					iOS_InAppPurchaseAPI = InAppPurchaseAPIs.iOS_AppleStore,
					iOS_AppleStore_InAppIDs = inAppIDs,
					// You can find it here https://itunesconnect.apple.com/WebObjects/iTunesConnect.woa/wa/viewMyAppSharedSecret under Manage Your In-App Purchases
					iOS_AppleStore_SharedSecretKey = "YOUR_IOS_SHARED_SECRET",
					
					Android_InAppPurchaseAPI = InAppPurchaseAPIs.Android_GooglePlay,
					Android_GooglePlay_InAppIDs = inAppIDs,
					// You can find it here http://developer.android.com/google/play/licensing/licensing-adding-licensing.html under Using a License Key
					Android_GooglePlay_Base64Key = "YOUR_GOOGLE_PLAY_BASE64_KEY",
					
					Android_Amazon_InAppIDs = inAppIDs
				};
		
		InAppPurchaseManager.Init(
			inAppPurchaseDesc,
			new InAppPurchaseCreatedCallbackMethod( createdCallback ) );
	}
	/// <summary>
	/// True when the store reports the purchase or alwaysFullVersion is set; otherwise the saved
	/// flag counts only if it was saved with this device's ID, so a save from another device does
	/// not unlock this one.
	/// </summary>
	public static bool fullVersion()
	{
		if(Reign.InAppPurchaseManager.MainInAppAPI.IsPurchased( "marblemountain_full" ) || Instance.alwaysFullVersion)
			return true;
		else
			return persistantDataManager.gameData.fullVersion && persistantDataManager.gameData.deviceID == SystemInfo.deviceUniqueIdentifier;
	}
	/// <summary>
	/// Already unlocked skips the store restore but still re-saves and re-broadcasts; otherwise
	/// restoreAppsCallback decides later.
	/// </summary>
	void createdCallback( bool succeeded )
	{
		if(!fullVersion())
		{
			waiting = true;
			InAppPurchaseManager.MainInAppAPI.Restore( restoreAppsCallback );
		}
		else
		{
			respondToFullVersion();
		}
	}
	
	void buyAppCallback( string inAppID, bool succeeded )
	{
		waiting = false;
		
		int appIndex = InAppPurchaseManager.MainInAppAPI.GetAppIndexForAppID( inAppID );
		
		if(succeeded)
			respondToFullVersion();
	}
	
	
	void restoreAppsCallback( string inAppID, bool succeeded )
	{
		waiting = false;
		
		
		int appIndex = InAppPurchaseManager.MainInAppAPI.GetAppIndexForAppID( inAppID );
		
		
		// An index of -1 is skipped, which also keeps the array write below in bounds.
		if(appIndex!=-1)
		{
			restoreInAppStatusText[appIndex] =
				"Restore Status: " + inAppID + ": " + succeeded + " Index: " + appIndex;
		
			// Restore success alone is not enough; the store must also report the full-version ID
			// as purchased.
			if(succeeded && InAppPurchaseManager.MainInAppAPI.IsPurchased( "marblemountain_full" ))
			{
				respondToFullVersion();
			}
		}
	}
	
	
	
	
	public void buyFullVersion()
	{
		// Index 0 matches the single entry in inAppIDs.
		InAppPurchaseManager.MainInAppAPI.Buy( 0, buyAppCallback );
	}
	
	/// <summary>
	/// Stores the unlock together with this device's ID, which fullVersion later compares, then
	/// asks any listener to hide the trial panel. DONT_REQUIRE_LISTENER lets the broadcast go out
	/// when no listener is registered.
	/// </summary>
	public void respondToFullVersion()
	{
		persistantDataManager.gameData.fullVersion = true;
		persistantDataManager.gameData.deviceID = SystemInfo.deviceUniqueIdentifier;
		persistantDataManager.saveData();
		
		Messenger.Broadcast("DisableTrialPanel", MessengerMode.DONT_REQUIRE_LISTENER);
	}
}
