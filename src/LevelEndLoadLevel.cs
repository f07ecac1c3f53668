/*
 * Any collision or trigger contact, by any object, clears player state and loads the scene named
 * by levelName.
 */
using UnityEngine;

public class LevelEndLoadLevel : MonoBehaviour {

	public string levelName = "Main Menu";

	void OnCollisionEnter( Collision col ) {
		Player.clear();
		Load.Level( levelName );
	}
	
	void OnTriggerEnter( Collider col ) {
		Player.clear();
		Load.Level( levelName );
	}
}
