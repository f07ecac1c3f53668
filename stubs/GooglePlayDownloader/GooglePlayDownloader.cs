// Stand-in for the Google Play expansion-file (OBB) download plug-in, written from its caller DownloadObbExample in src/.
// There is no phone storage and no download service here: nothing is found and nothing is fetched.
using UnityEngine;

public static class GooglePlayDownloader
{
	public static bool RunningOnAndroid ()
	{
		return Application.platform == RuntimePlatform.Android;
	}

	/// <summary>Null: no external storage here.</summary>
	public static string GetExpansionFilePath ()
	{
		return null;
	}

	/// <summary>Null: no expansion file here.</summary>
	public static string GetMainOBBPath (string expansionFilePath)
	{
		return null;
	}

	public static void FetchOBB ()
	{
		Debug.Log ("GooglePlayDownloader: no download service here, nothing is fetched.");
	}
}
