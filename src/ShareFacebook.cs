/*
 * When clicked, posts the current level's result to Facebook, using the level's description and
 * number plus the time, collectables and medal status held on Player. On WP8 the click collider is
 * turned off instead of initialising.
 */
using UnityEngine;

public class ShareFacebook : MonoBehaviour
{
	void Start ()
	{
		if (Application.platform == RuntimePlatform.WP8Player)
			gameObject.GetComponent<BoxCollider> ().enabled = false;
		else
			MarbleFacebook.init ();
	}

	void OnClick ()
	{

		Debug.Log ("share button pressed");

		string level = LevelInformation.data [Application.loadedLevel].description;
		int levelNumber = Application.loadedLevel;
		float levelTime = Player.levelTime;
		int collectables = Player.collectables;
		int totalCollectables = Player.totalCollectables;
		levelStatus levelStatus = Player.levelStatus; 
		MarbleFacebook.PostScore (levelTime, collectables, totalCollectables, level, levelNumber, levelStatus);
	}
}
