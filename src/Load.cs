/*
 * Both overloads stop the audio mixer and load a scene, by name or by build index. They then reset
 * the static player counters, status and reference, and restore two buses to full volume.
 */
using UnityEngine;

public static class Load {

	public static void Level( string level ) {
		MasterAudio.StopMixer();
		Application.LoadLevel( level );
		
		clearPlayer();
	}
	
	public static void Level( int level ) {
		MasterAudio.StopMixer();
		Application.LoadLevel( level );
		
		clearPlayer();
	}
	
	static void clearPlayer()
	{
		Player.levelTime = 0;
		Player.totalCollectables = 0;
		Player.collectables = 0;
		Player.levelStatus = levelStatus.uncompleted;
		
		Player.gameObject = null;
		
		MasterAudio.SetBusVolumeByName("Game FX", 1);
		MasterAudio.SetBusVolumeByName("Environment", 1);
	}
}
