// The start: does the host's part (what the Unity player does: load levels and run frames).
using System;
using UnityEngine;

static class Program
{
	static int Main ()
	{
		Application.persistentDataPath = System.IO.Path.Combine(AppContext.BaseDirectory, "save");
		Host.AddLevel(0, "Start", () => new GameObject("Start").AddComponent<DownloadObbExample>());
		Host.AddLevel(1, "Main Menu", () => new GameObject("Menu"));
		Host.Start(0);
		if (!Host.RunUntil(() => Application.loadedLevel == 1, 500)) return 1;
		Console.WriteLine("Level 1 loaded after " + Time.time + " s");
		return 0;
	}
}
