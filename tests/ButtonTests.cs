using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class ButtonTests : Kit
{
	GameObject ball;
	Ids ids;

	// A level: the audio object, the ball (the player), an id recorder and what build makes.
	T Lv<T> (Func<T> build)
	{
		T made = default(T);
		Level(() => {
			Make<MasterAudio>("Audio");
			ids = Make<Ids>("Ids");
			ball = Make<SphereCollider>("Ball").gameObject;
			ball.tag = "Ball";
			ball.AddComponent<Rigidbody>().useGravity = false;
			Player.gameObject = ball;
			made = build();
		});
		Wait(1);
		return made;
	}

	static void Wait (int frames) => Host.Frames(frames);
	static bool Near (float a, float b) => Mathf.Abs(a - b) < 0.03f;
	void In (Component c, bool exit = false) => Host.Trigger(c.gameObject, ball, exit ? ContactPhase.Exit : 0);
	static void Press (int id) => Messenger<int>.Broadcast("ButtonActivated", id);
	void Respawn () => Messenger<GameObject>.Broadcast("Respawn", ball);
	void Hit (Component c, ContactPhase p = 0) => Host.Collide(c.gameObject, ball, p);
	static AudioSource Snd (string g) => Object.FindObjectsOfType<AudioSource>().FirstOrDefault(a => a.name == g + " Variation");
	static bool Plays (string g) => Snd(g)?.isPlaying == true;
	static float Vol (string g) => Object.FindObjectsOfType<MasterAudioGroup>().First(m => m.name == g).volume;
	static Rigidbody Body (string name) => Make<Rigidbody>(name, r => r.useGravity = false);
	static ButtonPad Pad (int id, bool stay = false) => Make<ButtonPad>("Pad", p => { p.id = id; p.stayDown = stay; p.resetId = 9; p.button = new GameObject("B").transform; });

	// Records the ids sent: activations as they are, deactivations negated.
	class Ids : MonoBehaviour
	{
		public List<int> sent = new List<int>();
		void Off (int i) => sent.Add(-i);
		void Awake () { Messenger<int>.AddListener("ButtonActivated", sent.Add); Messenger<int>.AddListener("ButtonDeactivated", Off); }
		void OnDestroy () { Messenger<int>.RemoveListener("ButtonActivated", sent.Add); Messenger<int>.RemoveListener("ButtonDeactivated", Off); }
	}

	[Fact]
	public void PadPressesAndReleases ()
	{
		var pad = Lv(() => Pad(4));
		In(pad);
		Assert.True(pad.isPressed && Plays("Button Down") && Near(pad.button.localPosition.y, -0.1f));
		In(pad, true);
		Assert.True(!pad.isPressed && Plays("Button Up") && pad.button.localPosition == Vector3.zero);
		Assert.Equal(new[] { 4, -4 }, ids.sent);
	}

	[Fact]
	public void StayDownPadHoldsTillItsReset ()
	{
		var pad = Lv(() => Pad(4, true));
		In(pad);
		In(pad, true);
		In(pad);
		Assert.True(pad.isPressed && Near(pad.button.localPosition.y, -0.1f) && ids.sent.SequenceEqual(new[] { 4 }));
		Press(9);
		Assert.True(!pad.isPressed && pad.button.localPosition == Vector3.zero);
		In(pad);
		Respawn();
		Assert.True(!pad.isPressed && pad.button.localPosition == Vector3.zero);
	}

	[Fact]
	public void CodeFiresOnceWhenItMatches ()
	{
		Lv(() => Make<CodePad>("Code", c => { c.controlId = 7; c.resetId = 5; c.buttons = new[] { 1, 2 }.Select(i => new CodePad.ButtonProp { triggerIndex = i, requiredState = true }).ToList(); }));
		Func<int> fired = () => ids.sent.Count(i => i == 7);
		foreach (int i in new[] { 1, 5, 2 }) Press(i);
		Assert.Equal(0, fired());
		foreach (int i in new[] { 1, 2, 2 }) Press(i);
		Assert.Equal(1, fired());
		Respawn();
		Wait(2);
		Press(1);
		Press(2);
		Assert.Equal(2, fired());
	}

	[Theory]
	[InlineData(ControlSequence.Mode.Loop, "10 11 12 10 11 12 10")]
	[InlineData(ControlSequence.Mode.PingPong, "10 11 12 13 12 11 10")]
	[InlineData(ControlSequence.Mode.Clamp, "10 11 12 13")]
	public void SequenceStepsByItsMode (ControlSequence.Mode mode, string sent)
	{
		Lv(() => Make<ControlSequence>("Seq", s => { s.mode = mode; s.startId = 10; s.endId = 12; s.stepTime = 0.1f; s.restartID = 1; }));
		Wait(39);
		Assert.Equal(sent, string.Join(" ", ids.sent));
		ids.sent.Clear();
		Press(1);
		Wait(6);
		Respawn();
		Wait(6);
		Assert.Equal(new[] { 1, 10, 10 }, ids.sent);
	}

	static Lift NewLift () => Make<Lift>("Lift", l => { l.EndPosition = Vector3.up; l.waitTime = 0.5f; l.gameObject.AddComponent<Rigidbody>().isKinematic = true; });

	[Fact]
	public void LiftRidesTheBallThereAndBack ()
	{
		var lift = Lv(NewLift).transform;
		In(lift);
		Wait(26);
		Assert.True(Near(lift.position.y, 0.52f) && Near(ball.rigidbody.velocity.y, 0.02f) && Plays("Lift Move"));
		Wait(30);
		Assert.True(lift.position == Vector3.up && ball.rigidbody.velocity == Vector3.zero && Plays("Lift Stop") && !Plays("Lift Move"));
		Wait(80);
		Assert.True(lift.position == Vector3.zero);
	}

	[Fact]
	public void PadDrivesAOneWayLift ()
	{
		ButtonPad pad = null;
		var lift = Lv(() => {
			pad = Pad(3);
			Lift l = NewLift();
			l.controlID = 3;
			l.oneWay = true;
			var c = l.gameObject.AddComponent<ChangeLiftPositions>();
			c.controlID = 8;
			c.newEndPosition = Vector3.one;
			return l.transform;
		});
		In(pad);
		Assert.True(Host.RunUntil(() => lift.position == Vector3.up, 60));
		Assert.False(Host.RunUntil(() => lift.position != Vector3.up, 100));
		Press(8);
		In(pad);
		Assert.True(Host.RunUntil(() => lift.position == Vector3.one, 80));
		Respawn();
		Assert.True(lift.position == Vector3.zero);
	}

	static readonly Vector3 Down = new Vector3(0, -0.7f, 0);

	static Transform Gate (Action<GatePost> setup) => Make<GatePost>("Gate", g => {
		setup(g);
		g.controlID = 2;
		(g.gateMid = Body("Mid").transform).parent = g.transform;
		(g.gateTop = Body("Top").transform).parent = g.transform;
	}).gateMid;

	[Fact]
	public void GateRunsAPassOnItsButton ()
	{
		var mid = Lv(() => Gate(g => { g.downTime = 1.5f; g.holdDownFor = g.holdUpFor = g.upTime = 0.5f; }));
		Press(2);
		Wait(60);
		Assert.True(Plays("Gate Loop"));
		Wait(20);
		Assert.True(mid.position == Down && Plays("Gate Stop") && !Plays("Gate Loop"));
		Assert.True(Host.RunUntil(() => mid.position == Vector3.zero, 60));
		Press(2);
		Wait(20);
		Respawn();
		Assert.True(mid.position == Vector3.zero);
	}

	[Fact]
	public void PressEndsARepeatingGate ()
	{
		var mid = Lv(() => Gate(g => { g.startDown = g.activateOnStart = g.repeat = true; g.downTime = g.holdDownFor = g.holdUpFor = g.upTime = 0.2f; }));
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
		Assert.True(Near(door.forward.x, 1));
		Press(6);
		Wait(10);
		Assert.True(Near(door.forward.x, 0.707f) && Plays("Trapdoor Close"));
		Wait(27);
		Assert.True(Near(door.forward.x, 0) && !Plays("Trapdoor Close"));
		Wait(30);
		Assert.True(Near(door.forward.x, 1) && Plays("Trapdoor Open"));
	}

	[Fact]
	public void TurnDrivesItsRotorAndSlave ()
	{
		Transform cog = null;
		var rotor = Lv(() => {
			var t = Make<Turn>("Turn", u => { u.speed = 2; u.running = false; u.rotor = Body("Rotor"); });
			var c = t.gameObject.AddComponent<ChangeTurn>();
			c.controlId = 3;
			c.speed = 4;
			c.reverseOnChange = true;
			(cog = Make<SlaveTurn>("Cog", s => s.master = t.gameObject).transform).parent = t.transform;
			return t.rotor;
		});
		Wait(5);
		Assert.True(rotor.angularVelocity == Vector3.zero);
		Press(5);
		Wait(100);
		Assert.True(Near(rotor.angularVelocity.y, 2) && Near(rotor.rotation.eulerAngles.y, cog.eulerAngles.z));
		Press(3);
		Wait(100);
		Assert.True(Near(rotor.angularVelocity.y, -4));
		Respawn();
		Wait(5);
		Assert.True(rotor.angularVelocity == Vector3.zero && rotor.rotation == Quaternion.identity && cog.rotation == Quaternion.identity);
	}

	static bool Clicks (Turn t, float z, float y = 0)
	{
		MasterAudio.StopAllOfSound("Gear Click");
		t.rotor.transform.localEulerAngles = new Vector3(0, y, z);
		Host.Frame();
		return Plays("Gear Click");
	}

	[Fact]
	public void GearClicksAndTunesItsSound ()
	{
		var gear = Lv(() => Make<Gear>("Gear", g => { g.axis = Vector3.forward; g.speed = 2; g.running = false; g.rotor = Body("Rotor"); }));
		Assert.False(Clicks(gear, 44));
		Assert.True(Clicks(gear, 45.05f));
		Press(1);
		Wait(100);
		Assert.True(Near(Snd("Gear Turn").pitch, 1) && Near(Snd("Gear Turn").volume, 0.1f));
	}

	[Fact]
	public void TurntableCarriesTheBall ()
	{
		TurntableTop top = null;
		var table = Lv(() => Make<Turntable>("Table", t => { t.running = false; t.rotor = Body("Rotor"); top = Make<TurntableTop>("Top", p => p.turnTable = t); }));
		Assert.False(Clicks(table, 0, 10));
		Assert.True(Clicks(table, 0, 37.99f));
		Press(1);
		ball.transform.position = new Vector3(1, 0.45f, 0);
		Wait(50);
		Assert.True(Near(Snd("Turntable").pitch, 1));
		Hit(top);
		Wait(10);
		Vector3 v = ball.rigidbody.velocity;
		Assert.True(v.z < -0.15f);
		Hit(top, ContactPhase.Exit);
		Wait(10);
		Assert.True(ball.rigidbody.velocity == v);
	}

	[Fact]
	public void TiltBridgeSoundsAndWakes ()
	{
		var rb = Lv(() => Make<HingeJoint>("Bridge", b => { b.gameObject.AddComponent<Rigidbody>().useGravity = false; b.gameObject.AddComponent<TiltBridge>(); })).rigidbody;
		rb.rotation = Quaternion.Euler(10, 0, 0);
		rb.Sleep();
		rb.angularVelocity = new Vector3(-0.2f, 0, 0);
		Host.Frame();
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
	public void EventAnimationPlaysItsRules ()
	{
		var anim = Lv(() => Anim(Make<EventAnimation>("Door", e => {
			e.animationRules = new[] { new EventAnimation.AnimProp { triggerIndex = 1, animationName = "Open", soundGroup = "Creak" }, new EventAnimation.AnimProp { triggerIndex = 2, animationName = "Open", reverse = true } };
			e.resetAnimationName = "Open";
			e.resetAnimationTime = 0.1f;
		}), Host.Clip("Open", 0.5f)));
		AnimationState s = anim["Open"];
		Press(1);
		Wait(10);
		Assert.True(anim.isPlaying && Plays("Creak") && Near(s.time, 0.2f));
		Wait(28);
		Assert.InRange(Vol("Creak"), 0.1f, 0.9f);
		Wait(20);
		Assert.True(!anim.isPlaying && !Plays("Creak") && Vol("Creak") == 1f);
		Press(2);
		Wait(10);
		Assert.True(anim.isPlaying && Near(s.time, 0.3f));
		Press(1);
		Wait(5);
		Respawn();
		Wait(5);
		Assert.True(anim.isPlaying && !Plays("Creak") && Near(s.time, 0.1f));
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void TriggerAnimationPlaysOnEntry (bool once)
	{
		var anim = Lv(() => Anim(Make<TriggerPlayAnimation>("Cue", t => t.playOnlyOnce = once), Host.Clip("Pop", 0.2f)));
		In(anim);
		Wait(5);
		Assert.True(anim.isPlaying);
		Wait(10);
		Assert.False(anim.isPlaying);
		In(anim);
		Wait(5);
		Assert.Equal(!once, anim.isPlaying);
	}

	[Fact]
	public void MineCartRunsThenOpens ()
	{
		var anim = Lv(() => Anim(Make<RunMineCart>("Cart"), Host.Clip("Running", 0.4f), Host.Clip("Door Opening", 0.2f)));
		Hit(anim);
		Wait(3);
		Assert.False(anim.isPlaying);
		Wait(5);
		Assert.True(anim.IsPlaying("Running") && Plays("Minecart"));
		Wait(25);
		Assert.True(anim.IsPlaying("Door Opening") && !Plays("Minecart") && Plays("Lift Stop"));
		Respawn();
		Assert.True(anim["Running"].time == 0f && anim["Door Opening"].time == 0f && anim["Door Opening"].speed == 0f);
		Hit(anim);
		Wait(10);
		Assert.True(anim["Running"].time > 0f);
	}

	[Fact]
	public void ViewCueShowsAndHides ()
	{
		var cue = Lv(() => Make<ViewCueActivation>("Cue", v => { v.controlID = 4; v.triggeredState = true; }).gameObject);
		Assert.False(cue.activeSelf);
		Press(4);
		Assert.True(cue.activeSelf);
		Respawn();
		Assert.False(cue.activeSelf);
	}
}
