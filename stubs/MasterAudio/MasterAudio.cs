// Replacement for the MasterAudio plug-in (sound groups, buses and variations), written from its callers in src/.
// The script sits on the scene's audio object; the static calls act on that one.
using System;
using System.Collections.Generic;
using UnityEngine;

public class MasterAudio : MonoBehaviour {

	static MasterAudio instance;
	static float masterVolume = 1f;
	static bool playlistsPaused;

	readonly Dictionary<string, float> buses = new Dictionary<string, float>();
	readonly List<GroupFadeInfo> fades = new List<GroupFadeInfo>();

	public static float PlaylistMasterVolume { get; set; } = 1f;

	public static float MasterVolumeLevel {
		get { return masterVolume; }
		set {
			masterVolume = value;
			MasterAudio master = Find(false);
			if (master != null) master.UpdateVolumes(null);
		}
	}

	static MasterAudio Find (bool warn) {
		if (instance == null) instance = (MasterAudio)FindObjectOfType(typeof(MasterAudio));
		if (instance == null && warn) Debug.LogWarning("There is no MasterAudio in the scene.");
		return instance;
	}

	public float BusVolume (string busName) {
		float volume;
		return !string.IsNullOrEmpty(busName) && buses.TryGetValue(busName, out volume) ? volume : 1f;
	}

	/// <summary>The group of that name, made on first use with a blank one-second clip.</summary>
	MasterAudioGroup Group (string groupName) {
		Transform child = transform.Find(groupName);
		MasterAudioGroup group = child == null ? null : child.GetComponent<MasterAudioGroup>();
		if (group == null) {
			var go = new GameObject(groupName);
			go.transform.parent = transform;
			group = go.AddComponent<MasterAudioGroup>();
		}
		if (group.clip == null) group.clip = AudioClip.Create(groupName, 44100, 1, 44100, false, false);
		return group;
	}

	/// <summary>Refreshes the volume of one group's variations, or of all when group is null.</summary>
	void UpdateVolumes (MasterAudioGroup group) {
		foreach (SoundGroupVariation v in (group == null ? (Component)this : group).GetComponentsInChildren<SoundGroupVariation>(true))
			if (v.group != null) v.UpdateVolume();
	}

	void SetVolume (MasterAudioGroup group, float volume) {
		group.volume = volume;
		UpdateVolumes(group);
	}

	static PlaySoundResult Play (string sType, float volume, float pitch, Transform source, bool follow, Vector3 position) {
		MasterAudio master = Find(true);
		if (master == null) return null;
		// The group is made here if it is missing, with a silent clip; the MasterAudio plug-in
		// instead logs that it cannot find the group and plays nothing.
		MasterAudioGroup group = master.Group(sType);
		SoundGroupVariation variation = null;
		foreach (SoundGroupVariation v in group.GetComponentsInChildren<SoundGroupVariation>(true))
			if (!v.busy && v.audio != null) {
				variation = v;
				break;
			}
		if (variation == null) {
			var go = new GameObject(sType + " Variation");
			go.transform.parent = group.transform;
			go.AddComponent<AudioSource>().playOnAwake = false;
			variation = go.AddComponent<SoundGroupVariation>();
			variation.group = group;
		}
		variation.Play(volume, pitch, source, follow, position);
		return new PlaySoundResult { ActingVariation = variation };
	}

	public static PlaySoundResult PlaySound (string sType, float volumePercentage = 1f) {
		return Play(sType, volumePercentage, 1f, null, false, Vector3.zero);
	}

	public static void PlaySoundAndForget (string sType) { PlaySound(sType); }

	/// <summary>
	/// delaySoundTime, variationName and isChaining are ignored in this stub, whereas the plug-in
	/// uses them to delay the sound and to play the named variation.
	/// </summary>
	public static PlaySoundResult PlaySound3DAtTransform (string sType, Transform sourceTrans, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null, bool attachToSource = false, bool isChaining = false) {
		return Play(sType, volumePercentage, pitch ?? 1f, sourceTrans, attachToSource, Vector3.zero);
	}

	public static void PlaySound3DAtTransformAndForget (string sType, Transform sourceTrans) { PlaySound3DAtTransform(sType, sourceTrans); }

	public static PlaySoundResult PlaySound3DFollowTransform (string sType, Transform sourceTrans) {
		return Play(sType, 1f, 1f, sourceTrans, true, Vector3.zero);
	}

	public static void PlaySound3DFollowTransformAndForget (string sType, Transform sourceTrans) { PlaySound3DFollowTransform(sType, sourceTrans); }

	public static PlaySoundResult PlaySound3DAtVector3 (string sType, Vector3 sourcePosition, float volumePercentage, float pitch) {
		return Play(sType, volumePercentage, pitch, null, false, sourcePosition);
	}

	public static void SetGroupVolume (string sType, float volumeLevel) {
		MasterAudio master = Find(true);
		if (master != null) master.SetVolume(master.Group(sType), volumeLevel);
	}

	public static void SetBusVolumeByName (string busName, float newVolume) {
		MasterAudio master = Find(true);
		if (master == null) return;
		master.buses[busName] = newVolume;
		master.UpdateVolumes(null);
	}

	public static void StopAllOfSound (string sType) {
		MasterAudio master = Find(true);
		if (master == null) return;
		foreach (SoundGroupVariation v in master.Group(sType).GetComponentsInChildren<SoundGroupVariation>(true)) v.Stop();
	}

	public static void StopMixer () {
		MasterAudio master = Find(true);
		if (master == null) return;
		foreach (SoundGroupVariation v in master.GetComponentsInChildren<SoundGroupVariation>(true)) v.Stop();
	}

	/// <summary>The game has no MasterAudio playlist: only the paused state is kept.</summary>
	public static void PauseAllPlaylists () { playlistsPaused = true; }

	public static void ResumeAllPlaylists () { playlistsPaused = false; }

	/// <summary>Steps the group's volume to the target over the time, then calls completionCallback with the group's name.</summary>
	public static void FadeSoundGroupToVolume (string sType, float newVolume, float fadeTime, Action<string> completionCallback) {
		MasterAudio master = Find(true);
		if (master == null) return;
		MasterAudioGroup group = master.Group(sType);
		foreach (GroupFadeInfo old in master.fades)
			if (old.ActingGroup == group) old.IsActive = false;
		if (fadeTime <= 0f) {
			master.SetVolume(group, newVolume);
			if (completionCallback != null) completionCallback(sType);
			return;
		}
		master.fades.Add(new GroupFadeInfo {
			ActingGroup = group,
			NameOfGroup = sType,
			TargetVolume = newVolume,
			VolumeStep = (newVolume - group.volume) / (fadeTime / Time.deltaTime),
			completionAction = completionCallback
		});
	}

	/// <summary>Fades out, then stops, the group's variations that play at that transform (only those).</summary>
	public static void FadeOutSoundGroupOfTransform (Transform sourceTrans, string sType, float fadeTime) {
		MasterAudio master = Find(true);
		if (master == null) return;
		foreach (SoundGroupVariation v in master.Group(sType).GetComponentsInChildren<SoundGroupVariation>(true))
			if (v.busy && v.sourceTransform == sourceTrans) v.FadeOut(fadeTime);
	}

	void Update () {
		foreach (GroupFadeInfo fade in fades.ToArray()) {
			if (!fade.IsActive) continue;
			if (fade.ActingGroup == null) {
				fade.IsActive = false;
				continue;
			}
			float volume = fade.ActingGroup.volume + fade.VolumeStep;
			bool reached = fade.VolumeStep >= 0f ? volume >= fade.TargetVolume : volume <= fade.TargetVolume;
			SetVolume(fade.ActingGroup, reached ? fade.TargetVolume : volume);
			if (reached) {
				fade.IsActive = false;
				if (fade.completionAction != null) fade.completionAction(fade.NameOfGroup);
			}
		}
		fades.RemoveAll(f => !f.IsActive);
	}
}
