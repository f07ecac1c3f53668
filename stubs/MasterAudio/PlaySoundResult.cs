// Replacement for the MasterAudio plug-in's play result: the variation that plays the sound.
using UnityEngine;

public class PlaySoundResult {

	public SoundGroupVariation ActingVariation;
}
