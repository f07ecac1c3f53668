/*
 * Backs the options screen's three sliders. Start loads them from saved game data, and the slider
 * callbacks apply volume and quality changes at once. saveOptions, run on the "TriggerMainMenu"
 * message, writes the slider values back, saves, and reapplies the last chosen quality level with
 * expensive changes allowed.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class LoadOptions : MonoBehaviour
{
	private List<string> names;
	private int qualityIndex;

	public UISlider graphics;
	public UISlider music;
	public UISlider soundFX;

	void Awake ()
	{
		Messenger.AddListener ("TriggerMainMenu", saveOptions);
	}
	// Use this for initialization
	void Start ()
	{
		names = QualitySettings.names.ToList ();

		music.value = persistantDataManager.gameData.music;
		soundFX.value = persistantDataManager.gameData.soundFX;
		graphics.value = persistantDataManager.gameData.graphics;
	}

	void OnDestroy ()
	{
		Messenger.RemoveListener ("TriggerMainMenu", saveOptions);
	}

	public void saveOptions ()
	{
		persistantDataManager.gameData.music = music.value;
		persistantDataManager.gameData.soundFX = soundFX.value;
		persistantDataManager.gameData.graphics = graphics.value;

		persistantDataManager.saveData ();

		QualitySettings.SetQualityLevel (qualityIndex, true);
	}

	public void updateSoundFXVolume ()
	{	
		MasterAudio.MasterVolumeLevel = UIProgressBar.current.value;
	}

	public void updateMusicVolume ()
	{
		MasterAudio.PlaylistMasterVolume = UIProgressBar.current.value;
	}

	public void updateGraphicSettings ()
	{
		// The 0 to 1 slider value is truncated to 0, 1 or 2, e.g. 0.6 times 2 is 1.2, giving 1;
		// only exactly 1.0 reaches 2.
		int i = (int)(UIProgressBar.current.value * 2);
		if (i == 0) {
			QualitySettings.SetQualityLevel (names.IndexOf ("I Need a New Phone"), false);
		} else if (i == 1) {
			QualitySettings.SetQualityLevel (names.IndexOf ("Good Enough"), false);
		} else if (i == 2) {
			QualitySettings.SetQualityLevel (names.IndexOf ("Rad"), false);
		}
		// Remembered so saveOptions can apply the same level again with expensive changes on.
		qualityIndex = QualitySettings.GetQualityLevel ();
	}
}
