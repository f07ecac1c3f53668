/*
 * Tests the game's sound components against MasterAudio groups. G adds a group with a short clip
 * under the scene's audio object, and All, S and On find a group's AudioSources by their parent's
 * name to check play state, volume, pitch and position. Each test builds a level through Level,
 * Sounds or Music, then steps frames with F or R. Between steps it drives the scene with
 * collisions, triggers, Messenger broadcasts or MusicManager's static calls. Music returns
 * MusicManager's AudioSources, which the music tests expect to take turns at each crossfade.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SoundTests : Kit
{
	/// <summary>
	/// 300 samples at 100 Hz make every test clip 3 seconds long, one channel and not streamed.
	/// </summary>
	static AudioClip Clip () { return AudioClip.Create("c", 300, 1, 100, false, false); }
	static Transform Audio () { return Object.FindObjectOfType<MasterAudio>().transform; }
	static void G (string g, string bus = "") { Make<MasterAudioGroup>(g, x => { x.clip = Clip(); x.busName = bus; }).transform.parent = Audio(); }
	static AudioSource[] All (string g) { return Audio().GetComponentsInChildren<AudioSource>().Where(a => a.transform.parent.name == g).ToArray(); }
	static AudioSource S (string g) { return All(g)[0]; }
	static bool On (string g) { return All(g).Any(a => a.isPlaying); }
	static Rigidbody Body (string name) { return Make<Rigidbody>(name, b => b.useGravity = false); }
	static void Env (string g) { Make<EnvironmentSound>(g, e => e.SoundGroupName = g, Vector3.up); }
	static void Hit (GameObject a, GameObject b, float v = 0) { Host.Collide(a, b, ContactPhase.Enter, Vector3.down * v); }
	/// <summary>
	/// Empty handler, registered only as the LevelComplete listener during LevelEndFadesGameFx.
	/// </summary>
	static void Won () { }
	static void F (int n) { Host.Frames(n); }
	static bool R (System.Func<bool> c, int n) { return Host.RunUntil(c, n); }
	static void Die () { Messenger<GameObject>.Broadcast("DeathEffect", Player.gameObject); }
	static void Sounds (System.Action more) { Level(() => { Make<MasterAudio>("Audio"); more(); }); }

	static AudioSource[] Music (bool shuffle, params AudioClip[] songs)
	{
		// With crossfadeTime 1 and 3-second clips, each song should start handing over about 1
		// second before its end.
		Level(() => Make<MusicManager>("Music", m => { m.songs = songs.ToList(); m.crossfadeTime = 1; m.shuffle = shuffle; }));
		F(1);
		return MusicManager.Instance.GetComponents<AudioSource>();
	}

	[Fact]
	public void MusicFadesInOrderAndPauses ()
	{
		AudioClip a = Clip(), b = Clip();
		AudioSource[] s = Music(false, a, b);
		Assert.True(s[0].isPlaying && s[0].clip == a && s[0].volume == 1 && !s[1].isPlaying);
		// After 150 paused frames the first source is stopped and its time is still under 0.1 s.
		MusicManager.togglePause();
		F(150);
		Assert.True(!s[0].isPlaying && s[0].time < .1f);
		MusicManager.togglePause();
		Assert.True(s[0].isPlaying && !s[1].isPlaying);
		// The second source starts once the first has passed 1.9 s, close to 3 − 1 = 2 s.
		Assert.True(R(() => s[1].isPlaying, 120) && s[0].time > 1.9f);
		F(10);
		// Pausing mid-crossfade stops both sources. On resume the fade carries on, with the two
		// volumes summing to 1.
		MusicManager.togglePause();
		F(20);
		Assert.False(s[0].isPlaying || s[1].isPlaying);
		MusicManager.togglePause();
		F(15);
		Assert.True(s[1].volume > .4f && s[0].volume == 1 - s[1].volume);
		Assert.True(R(() => s[1].volume == 1 && !s[0].isPlaying, 30) && s[1].clip == b);
		// After b, the first source comes back with a, so the unshuffled list wraps to its start.
		Assert.True(R(() => s[0].isPlaying, 110) && s[0].clip == a);
	}

	[Fact]
	public void ShuffleSkipsPlayingAndQueued ()
	{
		AudioSource[] s = Music(true, Clip(), Clip(), Clip());
		var heard = new[] { s[0].clip }.ToList();
		for (int i = 1; i < 6; i++) {
			// The sources alternate, so each new song lands on s[i % 2]. It must differ from the
			// last two heard, which means neither the one playing nor the one before it.
			AudioSource cue = s[i % 2];
			Assert.True(R(() => !cue.isPlaying, 60) && R(() => cue.isPlaying, 110));
			Assert.DoesNotContain(cue.clip, heard.Skip(heard.Count - 2));
			heard.Add(cue.clip);
		}
	}

	[Fact]
	public void NextSongFadesAtOnceOrFromTheFade ()
	{
		AudioClip a = Clip(), b = Clip();
		AudioSource[] s = Music(false, a, b, Clip());
		// nextSong starts the next song at once on the second source, rather than waiting for the
		// fade point.
		MusicManager.nextSong();
		Assert.True(s[1].isPlaying && s[1].clip == b);
		F(10);
		MusicManager.togglePause();
		MusicManager.togglePause();
		Assert.True(R(() => !s[0].isPlaying, 42) && R(() => s[0].isPlaying, 110));
		F(25);
		float v = s[0].volume;
		// Called mid-fade, nextSong switches the incoming source to the next clip, here a after
		// wrapping. It restarts that clip from 0, keeps its volume and lets it finish rising to 1.
		MusicManager.nextSong();
		Assert.True(s[0].clip == a && s[0].time == 0 && s[0].volume == v);
		Assert.True(R(() => s[0].volume == 1, 27));
	}

	[Fact]
	public void LandingSoundOrThud ()
	{
		GameObject floor = null, wall = null;
		Level(() => {
			Core();
			floor = Box("Floor");
			floor.tag = "Ground";
			floor.AddComponent<SurfaceSound>().soundGroup = "Gravel";
			wall = Box("Wall");
		});
		F(2);
		GameObject ball = Player.gameObject;
		Hit(ball, floor);
		// Touching Ground plays the floor's SurfaceSound group, not Thud. A wall hit while still
		// on the floor stays silent, and the same hit after leaving the floor thuds.
		Assert.True(On("Gravel") && !On("Thud"));
		F(1);
		Hit(ball, wall);
		Assert.False(On("Thud"));
		Host.Collide(ball, floor, ContactPhase.Exit);
		F(1);
		Hit(ball, wall);
		Assert.True(On("Thud"));
	}

	[Fact]
	public void RigidbodySoundFadesAndBangs ()
	{
		Rigidbody r = null;
		GameObject g = null;
		Level(() => {
			Core();
			G("Roll");
			r = Body("Barrel");
			RigidbodySound rs = r.gameObject.AddComponent<RigidbodySound>();
			rs.moveSound = "Roll";
			rs.impactSound = "Bang";
			g = Box("Ground");
			g.tag = "Ground";
		});
		F(2);
		// A landing at speed 5 puts the barrel on the ground but stays below the Bang, which the
		// speed-11 hit at the end does produce.
		Hit(r.gameObject, g, 5);
		for (int i = 0; i < 2; i++) {
			r.velocity = Vector3.right;
			F(1);
			// Moving plays Roll at full volume. The second pass checks that the single source is
			// reused rather than a new one added.
			Assert.True(On("Roll") && S("Roll").volume == 1 && All("Roll").Length == 1);
			r.velocity = Vector3.zero;
			F(26);
			// 26 still frames bring Roll to about half volume, and 27 more silence it.
			Assert.InRange(S("Roll").volume, .4f, .6f);
		}
		F(27);
		Assert.False(On("Roll") || On("Bang"));
		r.velocity = Vector3.right;
		F(1);
		Die();
		Assert.False(On("Roll"));
		Hit(r.gameObject, g, 11);
		Assert.True(On("Bang"));
	}

	[Fact]
	public void TriggerAndTempleSounds ()
	{
		GameObject t = null;
		Level(() => {
			// The ball spawns at Vector3.forward, and Creak is expected at that same point.
			Core(Vector3.forward);
			t = Box("Temple");
			t.AddComponent<DestroyTempleSounds>();
			t.AddComponent<PlaySoundOnTrigger>().SoundGroupName = "Creak";
		});
		F(2);
		Enter(t, Player.gameObject);
		Assert.True(On("Boulder Impact") && On("Rock Collapse") && S("Creak").transform.position == Vector3.forward);
		F(60);
		// Rock Collapse stops within 60 frames while Boulder Impact goes on, then plays again
		// within 220. After death, neither sounds for 300 frames.
		Assert.True(On("Boulder Impact") && !On("Rock Collapse"));
		Assert.True(R(() => On("Rock Collapse"), 220));
		Die();
		F(60);
		Assert.False(R(() => On("Boulder Impact") || On("Rock Collapse"), 300));
	}

	[Fact]
	public void EnvironmentAndCredits ()
	{
		GameObject c = null;
		Sounds(() => {
			G("Birds", "Environment");
			Env("Birds");
			c = Make<PlayCreditsTrack>("Credits", p => p.song = "Song").gameObject;
		});
		F(1);
		// The credits track holds the Environment bus at 0 while Birds keeps playing at Env's
		// position. Destroying it stops Song and restores volume 1.
		Assert.True(On("Song") && On("Birds") && S("Birds").volume == 0 && S("Birds").transform.position == Vector3.up);
		Object.Destroy(c);
		F(1);
		Assert.True(!On("Song") && S("Birds").volume == 1);
	}

	[Fact]
	public void LightningFlashes ()
	{
		Light l = null;
		Sounds(() => {
			l = Make<Lightning>("Flash", f => { f.minTime = f.maxTime = 1; f.flickerRange = .1f; }, Vector3.up).gameObject.AddComponent<Light>();
		});
		for (int i = 0; i < 2; i++) {
			// With minTime and maxTime both 1, each cycle has no flash for 45 frames and then one
			// within 10.
			Assert.False(R(() => l.intensity == 3, 45));
			Assert.True(R(() => l.intensity == 3, 10) && On("Lightning"));
			Assert.InRange(Vector3.Distance(l.transform.position, Vector3.up), 1e-4f, .18f);
			F(12);
			// Intensity is 3 at the flash, 1 to 2 twelve frames later, and 0 within 14 more. The
			// light also moves from its start by under 0.18.
			Assert.InRange(l.intensity, 1, 2);
			Assert.True(R(() => l.intensity == 0, 14));
		}
	}

	[Fact]
	public void EventAnimationFade ()
	{
		Sounds(() => {
			G("Rumble");
			Make<Animation>("Door", a => a.AddClip(Host.Clip("Open", 1), "Open")).gameObject.AddComponent<EventAnimation>().animationRules = new[] { new EventAnimation.AnimProp { triggerIndex = 1, animationName = "Open", soundGroup = "Rumble" } };
		});
		F(1);
		// Index 1 matches the rule, so Open plays with Rumble. The rumble fades below 0.7, then
		// stops and is back at volume 1.
		Messenger<int>.Broadcast("ButtonActivated", 1);
		F(63);
		Assert.True(On("Rumble") && S("Rumble").volume < .7f);
		F(15);
		Assert.True(!On("Rumble") && S("Rumble").volume == 1);
	}

	[Fact]
	public void SceneAndOptionsVolumes ()
	{
		PersistantData d = persistantDataManager.gameData;
		d.music = .4f;
		d.soundFX = .5f;
		UISlider fx = null;
		LoadOptions o = null;
		Sounds(() => {
			Make<Scene>("Scene");
			Env("Birds");
			o = Make<LoadOptions>("Options", x => { x.music = x.graphics = Make<UISlider>("M"); x.soundFX = fx = Make<UISlider>("F"); });
		});
		F(1);
		// Saved music 0.4 goes to the playlist volume, and sound effects 0.5 go to the Birds
		// source.
		Assert.True(MasterAudio.PlaylistMasterVolume == .4f && S("Birds").volume == .5f);
		fx.onChange.Add(o.updateSoundFXVolume);
		fx.value = .8f;
		Assert.True(S("Birds").volume == .8f);
		// These MasterAudio volumes are static, so they are put back for later tests.
		MasterAudio.MasterVolumeLevel = MasterAudio.PlaylistMasterVolume = 1;
	}

	[Fact]
	public void LevelEndFadesGameFx ()
	{
		GameObject end = null;
		Messenger.AddListener("LevelComplete", Won);
		Level(() => {
			Core();
			G("Engine", "Game FX");
			Env("Engine");
			end = Box("End");
			end.AddComponent<LevelEnd>();
		});
		F(2);
		Enter(end, Player.gameObject);
		F(50);
		// Reaching the end fades the Game FX bus to about half after 50 frames and under 0.05
		// after 101, while it still plays. Loading level 2 stops it and resets the volume to 1.
		Assert.InRange(S("Engine").volume, .4f, .6f);
		F(51);
		Assert.True(On("Engine") && S("Engine").volume < .05f);
		Load.Level(2);
		Assert.True(!On("Engine") && S("Engine").volume == 1);
		Messenger.RemoveListener("LevelComplete", Won);
	}

	[Fact]
	public void TurningPartSounds ()
	{
		Rigidbody g = null, t = null, r = null;
		Sounds(() => {
			Make<Gear>("Gear", x => x.rotor = g = Body("R"));
			Make<Turntable>("Table", x => x.rotor = t = Body("T"));
			r = Body("Bridge");
			r.gameObject.AddComponent<HingeJoint>();
			r.gameObject.AddComponent<TiltBridge>();
		});
		F(1);
		Assert.True(On("Seesaw") && S("Seesaw").volume == 0);
		r.angularVelocity = Vector3.right * .2f;
		F(20);
		Assert.Equal(.6f, S("Seesaw").volume, 1);
		float w = g.angularVelocity.magnitude, v = t.angularVelocity.magnitude;
		// Gear sets pitch to rotor speed and volume to a tenth of it. Turntable uses the speed for
		// both.
		Assert.True(w > 0 && S("Gear Turn").pitch == w && S("Gear Turn").volume == w * .1f);
		Assert.True(v > 0 && S("Turntable").pitch == v && S("Turntable").volume == v);
	}

	[Fact]
	public void GateLoop ()
	{
		Sounds(() => {
			G("Gate Loop");
			Make<GatePost>("Gate", x => { x.activateOnStart = true; x.downTime = 2; x.gateMid = Body("Mid").transform; x.gateTop = Body("Top").transform; });
		});
		// With activateOnStart, the gate loop plays within 60 frames and then gives way to Gate
		// Stop.
		Assert.True(R(() => On("Gate Loop"), 60));
		Assert.True(R(() => On("Gate Stop"), 60));
		Assert.False(On("Gate Loop"));
	}
}
