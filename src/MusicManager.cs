/*
 * Plays the songs list through two AudioSources added to this object, crossfading from the playing
 * source to the cue source as each song nears its end. Index holds both sources and flips which
 * one counts as playing. The dj loop picks the next clip with advanceCue, waits until
 * crossfadeTime seconds remain, then runs crossfade, which ramps the volumes and swaps the roles.
 * nextSong interrupts dj to fade at once. Start must run before togglePause or nextSong, because
 * it creates the sources.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class MusicManager : Singleton<MusicManager>
{
	class Index
	{
		int i = 0;
		
		public List<AudioSource> sources = new List<AudioSource>();
		
		public AudioSource playing { get { return sources[i    ]; } }
		/// <summary>
		/// XOR with 1 picks the other index: 0 gives 1 and 1 gives 0.
		/// </summary>
		public AudioSource cue     { get { return sources[i ^ 1]; } }
		
		public void toggle()
		{
			i ^= 1;
		}
		
		public void addSource(AudioSource s)
		{
			this.sources.Add(s);
		}
	}
	
	IEnumerator song;
	
	public List<AudioClip> songs;
	public bool shuffle = false;
	Index sources = new Index();
	public float crossfadeTime = 10;
	
	void Start ()
	{
		sources.addSource (newAudioSource (1));
		sources.addSource (newAudioSource (0));
		
		// Kept as an IEnumerator, so the boxed enumerator keeps its place between calls and can be
		// Reset in advanceCue.
		song = songs.GetEnumerator();
		song.MoveNext();
		
		sources.playing.clip = (AudioClip)song.Current;
		sources.playing.Play();
		
		this.StartCoroutine ("dj");
	}

	AudioSource newAudioSource(float vol)
	{
		AudioSource a = gameObject.AddComponent<AudioSource>();
		a.playOnAwake = false;
		a.bypassEffects = true;
		a.volume = vol;
		
		return a;
	}

	public static void togglePause()
	{
		AudioSource a = Instance.sources.playing;
		if (a.isPlaying) {
			a.Pause();
			Instance.sources.cue.Pause();
		} else {
			a.Play();
			// On resume the cue restarts if it was paused mid-fade (a stopped cue is at 0 s) or the
			// song is already inside its last crossfadeTime seconds.
			if (a.clip.length - a.time < Instance.crossfadeTime || Instance.sources.cue.time > 0) {
				Instance.sources.cue.Play ();
			}
		}
	}
	
	public static void nextSong()
	{
		Instance.StartCoroutine (Instance._nextSong ());
	}

	IEnumerator _nextSong()
	{
		// Resumes a partial fade: a cue volume of 0.4 with crossfadeTime 10 gives pos 4, so the
		// new cue starts at volume 0.4.
		float pos = sources.cue.volume * crossfadeTime;
			
		if ( sources.cue.isPlaying ) {
			advanceCue();
			
			StopCoroutine ("crossfade");
		}
			
		StopCoroutine ("dj");
			
		yield return StartCoroutine ("crossfade", pos);
			
		StartCoroutine ("dj");
	}

	void advanceCue()
	{

		List<AudioClip> bad = new List<AudioClip>();
		bad.Add (sources.playing.clip);
		bad.Add (sources.cue.clip);

		List<AudioClip> good = songs
							    .Except(bad)
								.ToList();
		if ( shuffle && good.Count != 0 ) {
			sources.cue.clip = good[Random.Range(0, good.Count)];
		} else {
			if( !song.MoveNext() ) {
				song.Reset();
				song.MoveNext();
			}
			sources.cue.clip = (AudioClip)song.Current;
		}
	}
	
	IEnumerator dj()
	{
		while(true) {
			
			advanceCue();
		
			// A 180 s clip at 30 s with crossfadeTime 10 waits 140 s; the loop checks again in
			// case playback was paused meanwhile.
			while ( sources.playing.time < sources.playing.clip.length - crossfadeTime) {
				yield return new WaitForSeconds(sources.playing.clip.length - sources.playing.time - crossfadeTime);
			}
				
			yield return StartCoroutine ("crossfade", 0.0f);
			
		}

	}
	
	IEnumerator crossfade(float pos)
	{
		sources.cue.Play();
		
		while (sources.cue.time < crossfadeTime - pos) {
			if ( sources.playing.isPlaying ) {
				float volume = (sources.cue.time + pos) / crossfadeTime;
				sources.playing.volume = 1 - volume;
				sources.cue.volume = volume;
			}
			yield return null;
		}
		
		// Swaps the roles; the old source is silenced and stopped, ready to be cued again.
		sources.toggle();
		sources.playing.volume = 1;
		sources.cue.volume = 0;
		sources.cue.Stop();
	}
}
