// Replacement for the MasterAudio plug-in's variation: a child of its group with an AudioSource that plays
// the group's clip; it follows a transform, fades out and tells when its sound ends by itself.
using System;
using UnityEngine;

public class SoundGroupVariation : MonoBehaviour {

	/// <summary>Raised once when the sound ends by itself, not when it is stopped; cleared at each play and stop.</summary>
	public event Action SoundFinished;

	[NonSerialized] public MasterAudioGroup group;
	[NonSerialized] public Transform sourceTransform;
	[NonSerialized] public bool busy;
	Transform followTransform;
	float level = 1f;
	float fadeStep;

	public void Play (float volume, float pitch, Transform source, bool follow, Vector3 position) {
		SoundFinished = null;
		busy = true;
		level = volume;
		fadeStep = 0f;
		sourceTransform = source;
		followTransform = follow ? source : null;
		transform.position = source != null ? source.position : position;
		audio.clip = group.clip;
		audio.pitch = pitch;
		audio.Stop();
		UpdateVolume();
		audio.Play();
	}

	public void AdjustVolume (float volume) {
		level = volume;
		UpdateVolume();
	}

	public void Stop (bool stopEndDetection) { Stop(); }

	public void Stop () {
		SoundFinished = null;
		busy = false;
		fadeStep = 0f;
		sourceTransform = followTransform = null;
		AudioSource source = audio;
		if (source != null) source.Stop();
	}

	/// <summary>Lowers its own level to nothing over the time, then stops.</summary>
	public void FadeOut (float time) {
		if (level <= 0f) Stop();
		else fadeStep = level / Mathf.Max(1f, time / Time.deltaTime);
	}

	/// <summary>Group volume × bus volume × MasterVolumeLevel × its own level.</summary>
	public void UpdateVolume () {
		MasterAudio master = group.transform.parent == null ? null : group.transform.parent.GetComponent<MasterAudio>();
		float bus = master == null ? 1f : master.BusVolume(group.busName);
		audio.volume = group.volume * bus * MasterAudio.MasterVolumeLevel * level;
	}

	void Update () {
		if (!busy) return;
		if (!audio.isPlaying) {
			Action finished = SoundFinished;
			SoundFinished = null;
			busy = false;
			sourceTransform = followTransform = null;
			if (finished != null) finished();
			return;
		}
		if (followTransform != null) transform.position = followTransform.position;
		if (fadeStep > 0f) {
			level -= fadeStep;
			if (level <= 0f) Stop();
			else UpdateVolume();
		}
	}
}
