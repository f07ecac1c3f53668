// Stand-in for UnityEngine's sound and animation: audio sources whose time runs while they play (no sound
// card), animation states whose time runs by their speed, Animator parameters kept to be read back, and curves.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public int samples { get; private set; }
		public int frequency { get; private set; }
		public int channels { get; private set; }
		public float length { get { return frequency == 0 ? 0f : (float)samples / frequency; } }

		public static AudioClip Create (string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
		{
			return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
		}
	}

	public class AudioSource : Behaviour
	{
		AudioClip clipValue;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool playOnAwake = true;
		public bool bypassEffects;
		public bool mute;
		[NonSerialized] bool playing;
		[NonSerialized] float timeValue;

		/// <summary>A new clip stops the source, as in Unity.</summary>
		public AudioClip clip { get { return clipValue; } set { if (value != clipValue) Stop(); clipValue = value; } }
		public bool isPlaying { get { return playing; } }
		public float time { get { return timeValue; } set { timeValue = value; } }

		public void Play ()
		{
			if (clip == null) return;
			playing = true;
		}

		public void Pause () { playing = false; }

		public void Stop ()
		{
			playing = false;
			timeValue = 0f;
		}

		internal override void FrameStep (float dt)
		{
			if (!playing || !enabled || clip == null) return;
			// A negative pitch advances time here just as a positive one does, whereas Unity plays
			// the clip backwards.
			timeValue += dt * Mathf.Abs(pitch);
			if (timeValue < clip.length) return;
			if (loop && clip.length > 0f) timeValue %= clip.length;
			else Stop();
		}
	}

	public class AnimationClip : Object
	{
		public float length;
		public WrapMode wrapMode;
	}

	public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	public class AnimationState
	{
		public string name;
		public AnimationClip clip;
		public float time;
		public float speed = 1f;
		public float weight;
		public bool enabled;
		public WrapMode wrapMode;
		public float length { get { return clip.length; } }
		public float normalizedTime { get { return length == 0f ? 0f : time / length; } set { time = value * length; } }
	}

	public class Animation : Behaviour, IEnumerable
	{
		public AnimationClip clip;
		public bool playAutomatically = true;
		public WrapMode wrapMode;
		public AnimationClip[] clips = new AnimationClip[0];
		[NonSerialized] Dictionary<string, AnimationState> states;

		Dictionary<string, AnimationState> States {
			get {
				if (states == null) {
					states = new Dictionary<string, AnimationState>();
					foreach (AnimationClip c in clips.Concat(new[] { clip }).Where(c => c != null))
						if (!states.ContainsKey(c.name)) states[c.name] = new AnimationState { name = c.name, clip = c, wrapMode = c.wrapMode };
				}
				return states;
			}
		}

		public AnimationState this[string name] { get { return States.TryGetValue(name, out AnimationState s) ? s : null; } }

		public void AddClip (AnimationClip newClip, string newName)
		{
			clips = clips.Concat(new[] { newClip }).ToArray();
			States[newName] = new AnimationState { name = newName, clip = newClip, wrapMode = newClip.wrapMode };
		}

		public int GetClipCount () { return States.Count; }

		public bool isPlaying { get { return States.Values.Any(s => s.enabled); } }

		public bool IsPlaying (string name) { AnimationState s = this[name]; return s != null && s.enabled; }

		public bool Play () { return clip != null && Play(clip.name); }

		/// <summary>Stops the other states and plays that one from where its time stands.</summary>
		public bool Play (string animation)
		{
			AnimationState state = this[animation];
			if (state == null) return false;
			foreach (AnimationState s in States.Values) s.enabled = false;
			state.enabled = true;
			state.weight = 1f;
			return true;
		}

		public void Stop ()
		{
			foreach (AnimationState s in States.Values) s.enabled = false;
		}

		public void Stop (string name) { AnimationState s = this[name]; if (s != null) s.enabled = false; }

		public IEnumerator GetEnumerator () { return States.Values.ToList().GetEnumerator(); }

		internal override void FrameStep (float dt)
		{
			if (!enabled) return;
			foreach (AnimationState s in States.Values.Where(s => s.enabled)) {
				s.time += s.speed * dt;
				WrapMode mode = s.wrapMode == WrapMode.Default ? wrapMode : s.wrapMode;
				if (mode == WrapMode.Loop && s.length > 0f) s.time = Mathf.Repeat(s.time, s.length);
				else if (mode == WrapMode.ClampForever) s.time = Mathf.Clamp(s.time, 0f, s.length);
				else if (s.time > s.length || s.time < 0f) {
					s.time = 0f;
					s.enabled = false;
				}
			}
		}
	}

	/// <summary>Keeps the parameters it is given, so that they can be read back; a trigger reads as a set bool.</summary>
	public class Animator : Behaviour
	{
		[NonSerialized] readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

		public void SetBool (string name, bool value) { parameters[name] = value; }
		public bool GetBool (string name) { return parameters.TryGetValue(name, out object v) && v is bool b && b; }
		public void SetTrigger (string name) { parameters[name] = true; }
		public void ResetTrigger (string name) { parameters[name] = false; }
		public void SetFloat (string name, float value) { parameters[name] = value; }
		public float GetFloat (string name) { return parameters.TryGetValue(name, out object v) && v is float f ? f : 0f; }
		public void SetInteger (string name, int value) { parameters[name] = value; }
		public int GetInteger (string name) { return parameters.TryGetValue(name, out object v) && v is int i ? i : 0; }
	}

	[Serializable]
	public struct Keyframe
	{
		public float time;
		public float value;
		public Keyframe (float time, float value) { this.time = time; this.value = value; }
	}

	/// <summary>A curve through its keys, linear between them and held past the ends.</summary>
	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys;

		public AnimationCurve (params Keyframe[] keys) { this.keys = keys; }

		public int length { get { return keys.Length; } }

		/// <summary>
		/// Unity interpolates between keys as a cubic Hermite curve using each key's tangents, so
		/// values between keys differ from this straight-line result unless those tangents lie
		/// along the line.
		/// </summary>
		public float Evaluate (float time)
		{
			if (keys.Length == 0) return 0f;
			if (time <= keys[0].time) return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
				if (time <= keys[i].time)
					return Mathf.Lerp(keys[i - 1].value, keys[i].value, Mathf.InverseLerp(keys[i - 1].time, keys[i].time, time));
			return keys[keys.Length - 1].value;
		}
	}
}
