// Stand-in for the Facebook SDK's FB class, for the game's MarbleFacebook. It sends nothing anywhere:
// a post is kept in FB.posts (caption and description joined by " - ") and printed with Debug.Log.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class FB
{
	public static readonly List<string> posts = new List<string> ();

	public static bool IsInitialized { get; private set; }

	public static void Init (Action onInitComplete)
	{
		IsInitialized = true;
		if (onInitComplete != null)
			onInitComplete ();
	}

	/// <summary>Keeps and prints the post, then calls back with its text (null, with nothing kept, before Init).</summary>
	public static void Feed (string caption, string description, Action<string> callback = null)
	{
		if (!IsInitialized) {
			Debug.LogError ("FB.Feed called before FB.Init");
			if (callback != null)
				callback (null);
			return;
		}
		string post = caption + " - " + description;
		posts.Add (post);
		Debug.Log ("FB.Feed (not sent): " + post);
		if (callback != null)
			callback (post);
	}
}
