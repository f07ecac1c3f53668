/*
 * Drives switches and machinery through ButtonActivated broadcasts, trigger and collision
 * contacts, and respawns, then checks what moves, which sounds play and which ids are broadcast
 * back. Lv builds each level from a MasterAudio, an Ids recorder and a ball tagged Ball that is
 * registered as the player, adds the object under test and runs one frame. The ball and ids fields
 * keep these for the helpers. In and Hit feed contacts between an object and the ball, and Snd
 * finds a sound by its "<group> Variation" object. Timings count frames of 0.02 s.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ButtonTests : Kit
{
	GameObject ball;
	Ids ids;

	T Lv<T> (System.Func<T> build)
	{
		T made = default;
		Level(() => {
			Make<MasterAudio>("Audio");
			ids = Make<Ids>("Ids");
			Player.gameObject = ball = Body("Ball").gameObject;
			ball.AddComponent<SphereCollider>().tag = "Ball";
			made = build();
		});
		Wait(1);
		return made;
	}

	static void Wait (int frames) => Host.Frames(frames);
	static bool Near (float a, float b) => Mathf.Abs(a - b) < 0.03f;
	void In (Component c, ContactPhase p = 0) => Host.Trigger(c.gameObject, ball, p);
	void Hit (Component c, ContactPhase p = 0) => Host.Collide(c.gameObject, ball, p);
	static void Press (int id) => Messenger<int>.Broadcast("ButtonActivated", id);
	void Respawn () => Messenger<GameObject>.Broadcast("Respawn", ball);
	static AudioSource Snd (string g) => Object.FindObjectsOfType<AudioSource>().FirstOrDefault(a => a.name == g + " Variation");
	static bool Plays (string g) => Snd(g)?.isPlaying == true;
	static float Vol (string g) => Object.FindObjectsOfType<MasterAudioGroup>().First(m => m.name == g).volume;
	static Rigidbody Body (string name) => Make<Rigidbody>(name, r => r.useGravity = false);
	static ButtonPad Pad (int id, bool stay = false) => Make<ButtonPad>("Pad", p => { p.id = id; p.stayDown = stay; p.resetId = 9; p.button = new GameObject("B").transform; });

	class Ids : MonoBehaviour
	{
		public List<int> sent = new List<int>();
		/// <summary>
		/// Deactivations are stored negated, so a single list shows both kinds in order: pressing
		/// and releasing id 3 reads [3, -3].
		/// </summary>
		void Off (int i) => sent.Add(-i);
		/// <summary>
		/// Awake and OnDestroy pass the same two handlers to AddListener and RemoveListener;
		/// delegates made from the same method on the same object compare equal, so each removal
		/// matches its registration.
		/// </summary>
		void Awake () => Listen(Messenger<int>.AddListener);
		void OnDestroy () => Listen(Messenger<int>.RemoveListener);
		void Listen (System.Action<string, System.Action<int>> f) { f("ButtonActivated", sent.Add); f("ButtonDeactivated", Off); }
	}

	[Fact]
	public void StayDownPadAndItsReset ()
	{
		var pad = Lv(() => Pad(4, true));
		In(pad);
		// Enter, leave, enter again: a stay-down pad stays pressed, 0.1 down, and broadcasts its
		// id only once.
		In(pad, ContactPhase.Exit);
		In(pad);
		Assert.True(pad.isPressed && Near(pad.button.localPosition.y, -0.1f) && ids.sent.Count == 1);
		// Both its reset id 9 and a respawn release the pad and bring the button back to zero.
		Press(9);
		Assert.True(!pad.isPressed && pad.button.localPosition == Vector3.zero);
		In(pad);
		Respawn();
		Assert.True(!pad.isPressed && pad.button.localPosition == Vector3.zero);
	}

	[Fact]
	public void CodeFiresOnceOnAMatch ()
	{
		Lv(() => Make<CodePad>("Code", c => { c.controlId = 7; c.resetId = 5; c.buttons = new[] { 1, 2 }.Select(i => new CodePad.ButtonProp { triggerIndex = i, requiredState = true }).ToList(); }));
		// Counts every broadcast of 7 so far, so the expected totals add up across calls.
		int Fired (params int[] press) { foreach (int i in press) Press(i); return ids.sent.Count(i => i == 7); }
		// Reset id 5 between 1 and 2 clears the progress; 1, 2, 2 fires once and not again on the
		// repeated 2; after a respawn, 1, 2 fires a second time.
		Assert.Equal(0, Fired(1, 5, 2));
		Assert.Equal(1, Fired(1, 2, 2));
		Respawn();
		Wait(2);
		Assert.Equal(2, Fired(1, 2));
	}

	[Theory]
	[InlineData(ControlSequence.Mode.Loop, "10 11 12 10 11 12 10")]
	[InlineData(ControlSequence.Mode.PingPong, "10 11 12 12 11 10 10")]
	[InlineData(ControlSequence.Mode.Clamp, "10 11 12")]
	public void SequenceStepsByItsMode (ControlSequence.Mode mode, string sent)
	{
		Lv(() => Make<ControlSequence>("Seq", s => { s.mode = mode; s.startId = 10; s.endId = 12; s.stepTime = 0.1f; s.restartID = 1; }));
		// The step time of 0.1 is five frames; here Loop wraps from 12 back to 10, PingPong sends
		// each end twice as it turns, and Clamp stops at 12.
		Wait(39);
		Assert.Equal(sent, string.Join(" ", ids.sent));
		ids.sent.Clear();
		Press(1);
		Wait(6);
		Respawn();
		Wait(6);
		// The restart id and a respawn each start the sequence over at startId, and no later step
		// is recorded in the six frames after either one.
		Assert.Equal(new[] { 1, 10, 10 }, ids.sent);
	}

	static Lift NewLift () => Make<Lift>("Lift", l => { l.EndPosition = Vector3.up; l.waitTime = 0.5f; l.gameObject.AddComponent<Rigidbody>().isKinematic = true; });

	[Fact]
	public void LiftsRideOnAPadOrContact ()
	{
		ButtonPad pad = null;
		Transform lift = null, pulley = null;
		var one = Lv(() => {
			pad = Pad(3);
			lift = NewLift().transform;
			(pulley = Make<SlaveTurn>("Pulley", s => s.master = lift.gameObject).transform).parent = lift;
			Lift l = NewLift();
			l.controlID = 3; l.oneWay = true;
			var c = l.gameObject.AddComponent<ChangeLiftPositions>();
			c.controlID = 8; c.newEndPosition = Vector3.one;
			return l.transform;
		});
		// The first lift rides when the ball touches it, while the second, one-way lift answers
		// the pad's id 3.
		In(lift);
		In(pad);
		Assert.True(pad.isPressed && Plays("Button Down") && Near(pad.button.localPosition.y, -0.1f));
		In(pad, ContactPhase.Exit);
		Assert.True(!pad.isPressed && Plays("Button Up") && pad.button.localPosition == Vector3.zero);
		Assert.Equal(new[] { 3, -3 }, ids.sent);
		Wait(26);
		// 26 frames are 0.52 s, and the lift has risen 0.52.
		Assert.True(Near(lift.position.y, 0.52f) && Near(ball.rigidbody.velocity.y, 0.02f) && Plays("Lift Move"));
		Assert.True(Near(pulley.eulerAngles.z * Mathf.Deg2Rad, 0.52f)); // the pulley turns as far as the lift rides
		Wait(30);
		Assert.True(lift.position == Vector3.up && ball.rigidbody.velocity == Vector3.zero && Plays("Lift Stop") && !Plays("Lift Move"));
		Assert.True(Near(pulley.eulerAngles.z * Mathf.Deg2Rad, 1)); // and stops with it
		// After its wait the contact lift has come back down, while the one-way lift stays up.
		Wait(80);
		Assert.True(lift.position == Vector3.zero && one.position == Vector3.up);
		// Id 8 moves the one-way lift's end to (1, 1, 1), and the next press sends it there; a
		// respawn puts it back at the start.
		Press(8);
		In(pad);
		Assert.True(Host.RunUntil(() => one.position == Vector3.one, 80));
		Respawn();
		Assert.True(one.position == Vector3.zero);
	}

	static readonly Vector3 Down = new Vector3(0, -0.7f, 0);

	static Transform Gate (bool repeat) => Make<GatePost>("Gate", g => {
		g.controlID = 2;
		// One flag sets start-down, activate-on-start and repeat together; each phase lasts 0.2 s,
		// or ten frames.
		g.startDown = g.activateOnStart = g.repeat = repeat;
		g.downTime = g.holdDownFor = g.holdUpFor = g.upTime = 0.2f;
		g.gateMid = Body("Mid").transform; g.gateTop = Body("Top").transform;
	}).gateMid;

	[Fact]
	public void GateRunsAPassOnItsButton ()
	{
		var mid = Lv(() => Gate(false));
		Press(2);
		// Ten frames going down plus five into the hold; five more frames are still inside the
		// hold, and the gate is up again within 20.
		Wait(15);
		Assert.True(mid.position == Down && Plays("Gate Stop"));
		Wait(5);
		Assert.True(mid.position == Down);
		Assert.True(Host.RunUntil(() => mid.position == Vector3.zero, 20));
		Press(2);
		Wait(8);
		Respawn();
		Assert.True(mid.position == Vector3.zero);
	}

	[Fact]
	public void PressEndsARepeatingGate ()
	{
		var mid = Lv(() => Gate(true));
		// The repeating gate starts down; after a press it comes up once, then settles down and
		// stays there for all 100 frames checked.
		Assert.True(mid.position == Down);
		Press(2);
		Assert.True(Host.RunUntil(() => mid.position == Vector3.zero, 30));
		Wait(120);
		Assert.False(Host.RunUntil(() => mid.position != Down, 100));
	}

	[Fact]
	public void TrapDoorClosesHoldsAndOpens ()
	{
		var door = Lv(() => Make<TrapDoor>("Trap", d => { d.controlID = 6; d.door1 = Body("D1").transform; d.door2 = Body("D2").transform; d.closeTime = d.holdClosedTime = d.openTime = 0.4f; })).door2;
		Press(6);
		Wait(10);
		// Each phase is 20 frames: halfway through closing, the door's forward has x 0.707 (45
		// degrees); during the hold it is 0, and after opening it is 1.
		Assert.True(Near(door.forward.x, 0.707f) && Plays("Trapdoor Close"));
		Wait(27);
		Assert.True(Near(door.forward.x, 0) && !Plays("Trapdoor Close"));
		Wait(30);
		Assert.True(Near(door.forward.x, 1) && Plays("Trapdoor Open"));
	}

	static bool Clicks (Turn t, float angle)
	{
		MasterAudio.StopAllOfSound("Gear Click");
		// Sets the rotor's angle directly after stopping any earlier click, so one frame shows
		// whether that angle alone makes a click.
		t.rotor.transform.localEulerAngles = t.axis * angle;
		Wait(1);
		return Plays("Gear Click");
	}

	[Fact]
	public void GearTurnsItsRotorAndSlave ()
	{
		Transform cog = null;
		var gear = Lv(() => {
			var t = Make<Gear>("Gear", u => { u.axis = Vector3.forward; u.speed = 2; u.running = false; u.controlID = 5; u.rotor = Body("Rotor"); });
			var c = t.gameObject.AddComponent<ChangeTurn>();
			c.controlId = 3; c.speed = 4; c.reverseOnChange = true;
			(cog = Make<SlaveTurn>("Cog", s => s.master = t.gameObject).transform).parent = t.transform;
			return t;
		});
		var rotor = gear.rotor;
		// No part here listens to id 4, so the gear stays still.
		Press(4);
		Wait(5);
		Assert.True(rotor.angularVelocity == Vector3.zero); // another pad leaves it stopped
		Press(5);
		Wait(100);
		Assert.True(Near(rotor.angularVelocity.z, 2) && Near(rotor.rotation.eulerAngles.z, cog.eulerAngles.z));
		Assert.True(Near(Snd("Gear Turn").volume, 0.1f));
		// ChangeTurn on id 3 sets speed 4 and reverses it, which gives -4.
		Press(3);
		Wait(100);
		Assert.True(Near(rotor.angularVelocity.z, -4));
		Respawn();
		Wait(5);
		Assert.True(rotor.angularVelocity == Vector3.zero && rotor.rotation == Quaternion.identity && cog.rotation == Quaternion.identity && Snd("Gear Turn").pitch == 0);
		// 44 degrees gives no click and 45.05 does.
		Assert.True(!Clicks(gear, 44) && Clicks(gear, 45.05f));
	}

	[Fact]
	public void TurntableCarriesTheBall ()
	{
		TurntableTop top = null;
		var table = Lv(() => Make<Turntable>("Table", t => { t.running = false; t.controlID = 1; t.rotor = Body("Rotor"); top = Make<TurntableTop>("Top", p => p.turnTable = t); }));
		Assert.True(!Clicks(table, 10) && Clicks(table, 37.99f) && Snd("Turntable").pitch == 0);
		Press(1);
		// The ball sits on the top at x 1, so the turning top carries it toward -z; the box's
		// contacts must not change that, and once the ball leaves, its velocity is kept.
		ball.transform.position = new Vector3(1, 0.45f, 0);
		Wait(50);
		Assert.True(Near(Snd("Turntable").pitch, 1));
		Hit(top);
		var box = Body("Box").gameObject;
		Host.Collide(top.gameObject, box, ContactPhase.Enter);
		Host.Collide(top.gameObject, box, ContactPhase.Exit);
		Wait(10);
		var v = ball.rigidbody.velocity;
		Assert.True(v.z < -0.15f);
		Hit(top, ContactPhase.Exit);
		Wait(10);
		Assert.True(ball.rigidbody.velocity == v);
	}

	[Fact]
	public void TiltBridgeSoundsAndWakes ()
	{
		var rb = Lv(() => new GameObject("Bridge", typeof(HingeJoint), typeof(Rigidbody), typeof(TiltBridge)).rigidbody);
		rb.rotation = Quaternion.Euler(10, 0, 0);
		rb.angularVelocity = new Vector3(-0.2f, 0, 0);
		rb.Sleep();
		Wait(1);
		// Starting asleep at 10 degrees and turning at -0.2 rad/s, one frame later the hinge reads
		// 10 − 0.2 × 0.02 × 57.3 ≈ 9.77, which shows the bridge woke.
		Assert.True(Near(Vol("Seesaw"), 0.6f) && Near(rb.GetComponent<HingeJoint>().angle, 9.77f));
		Respawn();
		Assert.True(rb.rotation == Quaternion.identity && rb.angularVelocity == Vector3.zero && Vol("Seesaw") == 0f);
	}

	static Animation Anim (Component c, params AnimationClip[] clips)
	{
		var a = c.gameObject.AddComponent<Animation>();
		a.clip = clips[0];
		a.clips = clips;
		return a;
	}

	[Fact]
	public void EventAnimationAndViewCue ()
	{
		GameObject cue = null;
		var anim = Lv(() => {
			cue = Make<ViewCueActivation>("Cue", v => { v.controlID = 1; v.triggeredState = true; }).gameObject;
			return Anim(Make<EventAnimation>("Door", e => {
				// Trigger 1 plays Open forward with the Creak sound, and trigger 2 plays it in
				// reverse with no sound.
				e.animationRules = new[] { 1, 2 }.Select(i => new EventAnimation.AnimProp { triggerIndex = i, animationName = "Open", reverse = i == 2, soundGroup = i == 1 ? "Creak" : "" }).ToArray();
				e.resetAnimationName = "Open";
				e.resetAnimationTime = 0.1f;
			}), Host.Clip("Open", 0.5f));
		});
		var s = anim["Open"];
		Assert.False(cue.activeSelf);
		Press(1);
		Wait(10);
		Assert.True(anim.isPlaying && Plays("Creak") && Near(s.time, 0.2f) && cue.activeSelf);
		Wait(28);
		Assert.InRange(Vol("Creak"), 0.1f, 0.9f);
		Press(2);
		Wait(10);
		// Open had run to its end at 0.5, so ten reversed frames bring it to 0.3.
		Assert.True(anim.isPlaying && Near(s.time, 0.3f));
		Press(1);
		Wait(5);
		Respawn();
		Wait(5);
		// A respawn moves the clip to resetAnimationTime 0.1, stops Creak and hides the cue again.
		Assert.True(anim.isPlaying && !Plays("Creak") && Near(s.time, 0.1f) && !cue.activeSelf);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void TriggerAnimationOnEntry (bool once)
	{
		var anim = Lv(() => Anim(Make<TriggerPlayAnimation>("Cue", t => t.playOnlyOnce = once), Host.Clip("Pop", 0.2f)));
		In(anim);
		Wait(5);
		Assert.True(anim.isPlaying);
		Wait(10);
		In(anim);
		Wait(5);
		// The 0.2 s clip has ended by the second entry, so it plays again only when it is not
		// limited to one play.
		Assert.Equal(!once, anim.isPlaying);
	}

	[Fact]
	public void MineCartRunsThenOpens ()
	{
		var anim = Lv(() => Anim(Make<RunMineCart>("Cart"), Host.Clip("Running", 0.4f), Host.Clip("Door Opening", 0.2f)));
		Hit(anim);
		// The cart waits a few frames after the hit before Running starts; after the 0.4 s run,
		// Door Opening follows.
		Wait(3);
		Assert.False(anim.isPlaying);
		Wait(5);
		Assert.True(anim.IsPlaying("Running") && Plays("Minecart"));
		Wait(25);
		Assert.True(anim.IsPlaying("Door Opening") && !Plays("Minecart") && Plays("Lift Stop"));
		Respawn();
		Assert.True(anim["Running"].time == 0f && anim["Door Opening"].time == 0f);
	}
}
