/*
 * Starts an expansion-file download when needed, then checks every half second until the resource
 * "Cats Eye 1" loads and opens scene index 1.
 */
using System.IO.Compression;
using System.Collections;
using UnityEngine;

public class DownloadObbExample : MonoBehaviour
{
	public bool bypass = true;

	void Start()
	{
		// With bypass at its default of true, the OBB checks are skipped even on Android.
		if (!GooglePlayDownloader.RunningOnAndroid()|| bypass == true)
		{
			StartCoroutine(CoroutineLoadLevel());
			return;
		}
		
		string expPath = GooglePlayDownloader.GetExpansionFilePath();
		if (expPath == null)
		{
			Debug.Log("External storage is not available!");
			StartCoroutine(CoroutineLoadLevel());
		}
		else
		{
			string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
			// With no main OBB path, a fetch starts; loading is polled either way.
			if (mainPath == null)
				GooglePlayDownloader.FetchOBB();

			StartCoroutine(CoroutineLoadLevel());
		}
	}
	
	protected IEnumerator CoroutineLoadLevel()
	{
		// There is no timeout, so the loop waits until the resource loads.
		while (true)
		{
			if (Resources.Load("Cats Eye 1") != null)
				break;
			yield return new WaitForSeconds(0.5f);
		}
		
		Application.LoadLevel(1);
	}
}
