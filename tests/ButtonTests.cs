using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class ButtonTests : Kit
{
	GameObject ball;

	/// <summary>A level with the audio object and a ball (the player) beside what it builds.</summary>
	void Lv (Action build)
	{
		Level(() => {
			Make<MasterAudio>("Audio");
			ball = Make<SphereCollider>("Ball").gameObject;
			ball.tag = "Ball";
			ball.AddComponent<Rigidbody>().useGravity = false;
			Player.gameObject = ball;
			build();
		});
		Host.Frames(1);
	}

	static void Press (int id) { Messenger<int>.Broadcast("ButtonActivated", id); }
	void Respawn () { Messenger<GameObject>.Broadcast("Respawn", ball); }
	static IEnumerable<AudioSource> Snd (string g) { return Object.FindObjectsOfType<SoundGroupVariation>().Where(v => v.name == g + " Variation").Select(v => v.audio); }
	static bool Plays (string g) { return Snd(g).Any(a => a.isPlaying); }
	static float Vol (string g) { return Object.FindObjectOfType<MasterAudio>().transform.Find(g).GetComponent<MasterAudioGroup>().volume; }
	static ButtonPad Pad (int id, bool stay = false) { return Make<ButtonPad>("Pad", p => { p.id = id; p.stayDown = stay; p.resetId = 9; p.button = new GameObject("B").transform; }); }
	static Rigidbody Body (string name, Transform parent = null) { var b = Make<Rigidbody>(name, r => r.useGravity = false); b.transform.parent = parent; return b; }

	class Ids : MonoBehaviour
	{
		public List<int> on = new List<int>(), off = new List<int>();
		void Awake () { Messenger<int>.AddListener("ButtonActivated", on.Add); Messenger<int>.AddListener("ButtonDeactivated", off.Add); }
		void OnDestroy () { Messenger<int>.RemoveListener("ButtonActivated", on.Add); Messenger<int>.RemoveListener("ButtonDeactivated", off.Add); }
	}

	[Fact]
	public void PadPressesAndReleases ()
	{
		ButtonPad pad = null; Ids ids = null;
		Lv(() => { ids = Make<Ids>("Ids"); pad = Pad(4); });
		Enter(pad.gameObject, ball);
		Assert.True(pad.isPressed && Plays("Button Down"));
		Assert.Equal(-0.1f, pad.button.localPosition.y, 4);
		Exit(pad.gameObject, ball);
		Assert.True(!pad.isPressed && Plays("Button Up"));
		Assert.Equal(0f, pad.button.localPosition.y, 4);
		Assert.Equal(new[] { 4 }, ids.on);
		Assert.Equal(new[] { 4 }, ids.off);
	}

	[Fact]
	public void StayDownPadHoldsUntilItsResetIdOrARespawn ()
	{
		ButtonPad pad = null; Ids ids = null;
		Lv(() => { ids = Make<Ids>("Ids"); pad = Pad(4, true); });
		Enter(pad.gameObject, ball);
		Exit(pad.gameObject, ball);
		Enter(pad.gameObject, ball);
		Assert.True(pad.isPressed);
		Assert.Equal(-0.1f, pad.button.localPosition.y, 4);
		Assert.Equal(new[] { 4 }, ids.on);
		Assert.Empty(ids.off);
		Press(9);
		Assert.False(pad.isPressed);
		Assert.Equal(0f, pad.button.localPosition.y, 4);
		Enter(pad.gameObject, ball);
		Respawn();
		Assert.False(pad.isPressed);
		Assert.Equal(0f, pad.button.localPosition.y, 4);
	}

	[Fact]
	public void CodeFiresOnceWhenEveryButtonMatches ()
	{
		Ids ids = null;
		Lv(() => {
			ids = Make<Ids>("Ids");
			Make<CodePad>("Code", c => { c.controlId = 7; c.resetId = 5; c.buttons = new[] { 1, 2 }.Select(i => new CodePad.ButtonProp { triggerIndex = i, requiredState = true }).ToList(); });
		});
		Func<int> fired = () => ids.on.Count(i => i == 7);
		Press(1);
		Press(5);
		Press(2);
		Assert.Equal(0, fired());
		Press(1);
		Assert.Equal(1, fired());
		Press(2);
		Press(2);
		Assert.Equal(1, fired());
		Respawn();
		Host.Frames(2);
		Press(1);
		Press(2);
		Assert.Equal(2, fired());
	}

	[Theory]
	[InlineData(ControlSequence.Mode.Loop, "10 11 12 10 11 12 10")]
	[InlineData(ControlSequence.Mode.PingPong, "10 11 12 13 12 11 10")]
	[InlineData(ControlSequence.Mode.Clamp, "10 11 12 13")]
	public void SequenceStepsByItsModeAndRestarts (ControlSequence.Mode mode, string expected)
	{
		Ids ids = null;
		Lv(() => { ids = Make<Ids>("Ids"); Make<ControlSequence>("Seq", s => { s.mode = mode; s.startId = 10; s.endId = 12; s.stepTime = 0.1f; s.restartID = 1; }); });
		Host.Frames(39);
		Assert.Equal(expected, string.Join(" ", ids.on));
		ids.on.Clear();
		Press(1);
		Host.Frames(6);
		Respawn();
		Host.Frames(6);
		Assert.Equal(new[] { 1, 10, 10 }, ids.on);
	}

	[Fact]
	public void LiftRidesTheBallUpAndBackAndSnapsBackAtRespawn ()
	{
		Transform lift = null;
		Lv(() => lift = Make<Lift>("Lift", l => { l.EndPosition = Vector3.up; l.waitTime = 0.5f; l.gameObject.AddComponent<Rigidbody>().isKinematic = true; }).transform);
		Enter(lift.gameObject, ball);
		Host.Frames(26);
		Assert.Equal(0.5f, lift.position.y, 1);
		Assert.Equal(0.02f, ball.rigidbody.velocity.y, 4);
		Assert.True(Plays("Lift Move"));
		Host.Frames(30);
		Assert.True(lift.position == Vector3.up);
		Assert.Equal(0f, ball.rigidbody.velocity.y, 4);
		Assert.True(Plays("Lift Stop") && !Plays("Lift Move"));
		Host.Frames(80);
		Assert.True(lift.position == Vector3.zero);
		Enter(lift.gameObject, ball);
		Host.Frames(10);
		Respawn();
		Assert.True(lift.position == Vector3.zero && !Plays("Lift Move"));
	}

	[Fact]
	public void PadDrivesAOneWayLiftToItsNewPositions ()
	{
		ButtonPad pad = null; Transform lift = null;
		Lv(() => {
			pad = Pad(3);
			lift = Make<ChangeLiftPositions>("Lift", c => { c.controlID = 8; c.newEndPosition = Vector3.one; c.gameObject.AddComponent<Rigidbody>().isKinematic = true; }).transform;
			Lift l = lift.GetComponent<Lift>();
			l.controlID = 3; l.EndPosition = Vector3.up; l.oneWay = true; l.waitTime = 0.1f;
		});
		Enter(pad.gameObject, ball);
		Assert.True(Host.RunUntil(() => lift.position == Vector3.up, 60));
		Assert.False(Host.RunUntil(() => lift.position != Vector3.up, 100));
		Press(8);
		Enter(pad.gameObject, ball);
		Assert.True(Host.RunUntil(() => lift.position == Vector3.one, 80));
		Respawn();
		Assert.True(lift.position == Vector3.zero);
	}

	static Transform[] Gate (Action<GatePost> setup)
	{
		GatePost g = Make<GatePost>("Gate", setup);
		g.gateMid = Body("Mid", g.transform).transform;
		g.gateTop = Body("Top", g.transform).transform;
		return new[] { g.gateMid, g.gateTop };
	}

	[Fact]
	public void GateRunsOnePassOnItsButton ()
	{
		Transform[] gate = null;
		Lv(() => gate = Gate(g => { g.controlID = 2; g.downTime = 1.5f; g.holdDownFor = g.holdUpFor = g.upTime = 0.5f; }));
		Press(2);
		Host.Frames(60);
		Assert.True(Plays("Gate Loop"));
		Host.Frames(20);
		Assert.True(gate[0].position == new Vector3(0, -0.7f, 0) && gate[1].position == new Vector3(0, -1.3f, 0));
		Assert.True(Plays("Gate Stop") && !Plays("Gate Loop"));
		Assert.True(Host.RunUntil(() => gate[0].position == Vector3.zero, 60));
		Press(2);
		Host.Frames(20);
		Respawn();
		Assert.True(gate[0].position == Vector3.zero && gate[1].position == Vector3.zero);
	}

	[Fact]
	public void PressDuringARepeatingGateEndsItsPassAndRunsGateDown ()
	{
		Transform mid = null;
		Lv(() => mid = Gate(g => { g.controlID = 2; g.startDown = g.activateOnStart = g.repeat = true; g.downTime = g.holdDownFor = g.holdUpFor = g.upTime = 0.2f; })[0]);
		Vector3 down = new Vector3(0, -0.7f, 0);
		Assert.True(mid.position == down);
		Press(2);
		Assert.True(Host.RunUntil(() => mid.position == Vector3.zero, 30));
		Host.Frames(120);
		Assert.False(Host.RunUntil(() => mid.position != down, 100));
	}

	[Fact]
	public void TrapDoorClosesHoldsAndOpens ()
	{
		TrapDoor t = null;
		Lv(() => t = Make<TrapDoor>("Trap", d => { d.controlID = 6; d.door1 = Body("D1").transform; d.door2 = Body("D2").transform; d.closeTime = d.holdClosedTime = d.openTime = 0.4f; }));
		Func<float> open = () => t.door1.forward.x;
		Assert.Equal(1f, open(), 3);
		Press(6);
		Host.Frames(10);
		Assert.Equal(0.707f, open(), 3);
		Assert.True(Plays("Trapdoor Close"));
		Host.Frames(12);
		Assert.Equal(0f, t.door2.forward.x, 3);
		Assert.False(Plays("Trapdoor Close"));
		Host.Frames(15);
		Assert.Equal(0f, open(), 3);
		Host.Frames(30);
		Assert.True(Plays("Trapdoor Open"));
		Assert.Equal(1f, open(), 3);
	}

	[Fact]
	public void TurnDrivesItsRotorChangesOnItsButtonAndResetsWithItsSlave ()
	{
		Turn turn = null; Transform slave = null;
		Lv(() => {
			turn = Make<Turn>("Turn", t => { t.speed = 2; t.running = false; t.rotor = Body("Rotor"); var c = t.gameObject.AddComponent<ChangeTurn>(); c.controlId = 3; c.speed = 4; c.reverseOnChange = true; });
			slave = Make<SlaveTurn>("Cog", s => s.master = turn.gameObject).transform;
			slave.parent = turn.transform;
		});
		Rigidbody rotor = turn.rotor;
		Host.Frames(5);
		Assert.True(rotor.angularVelocity == Vector3.zero);
		Press(5);
		Host.Frames(100);
		Assert.Equal(2f, rotor.angularVelocity.y, 1);
		Assert.Equal(rotor.rotation.eulerAngles.y, slave.eulerAngles.z, 1);
		Press(3);
		Host.Frames(100);
		Assert.Equal(-4f, rotor.angularVelocity.y, 1);
		Respawn();
		Assert.True(rotor.angularVelocity == Vector3.zero && rotor.rotation == Quaternion.identity && slave.rotation == Quaternion.identity);
		Assert.True(!turn.running && turn.speed == 2 && !turn.reverse);
	}

	static bool Clicks (Transform rotor, Vector3 angles)
	{
		MasterAudio.StopAllOfSound("Gear Click");
		rotor.localEulerAngles = angles;
		Host.Frame();
		return Plays("Gear Click");
	}

	[Fact]
	public void GearClicksAtEachFifteenDegreesAndTunesItsTurnSound ()
	{
		Gear gear = null;
		Lv(() => gear = Make<Gear>("Gear", g => { g.axis = Vector3.forward; g.speed = 2; g.running = false; g.rotor = Body("Rotor"); }));
		Assert.False(Clicks(gear.rotor.transform, new Vector3(0, 0, 44)));
		Assert.True(Clicks(gear.rotor.transform, new Vector3(0, 0, 45.05f)));
		Press(1);
		Host.Frames(100);
		AudioSource s = Snd("Gear Turn").First();
		Assert.Equal(1f, s.pitch, 2);
		Assert.Equal(0.1f, s.volume, 2);
	}

	[Fact]
	public void TurntableClicksAtItsTeethAndItsTopCarriesTheBall ()
	{
		Turntable table = null; GameObject top = null;
		Lv(() => {
			table = Make<Turntable>("Table", t => { t.running = false; t.rotor = Body("Rotor"); });
			top = Make<TurntableTop>("Top", t => t.turnTable = table).gameObject;
		});
		Assert.False(Clicks(table.rotor.transform, new Vector3(0, 10, 0)));
		Assert.True(Clicks(table.rotor.transform, new Vector3(0, 37.99f, 0)));
		Press(1);
		ball.transform.position = new Vector3(1, 0.45f, 0);
		Host.Frames(50);
		Assert.Equal(1f, Snd("Turntable").First().pitch, 1);
		Host.Collide(top, ball, ContactPhase.Enter);
		Host.Frames(10);
		Vector3 v = ball.rigidbody.velocity;
		Assert.True(v.z < -0.15f);
		Host.Collide(top, ball, ContactPhase.Exit);
		Host.Frames(10);
		Assert.True(ball.rigidbody.velocity == v);
	}

	[Fact]
	public void TiltBridgeSoundsItsSwingWakesWhenTiltedAndResets ()
	{
		Rigidbody rb = null;
		Lv(() => rb = Make<TiltBridge>("Bridge", b => { b.gameObject.AddComponent<HingeJoint>(); b.gameObject.AddComponent<Rigidbody>().useGravity = false; }).rigidbody);
		rb.transform.rotation = Quaternion.Euler(10, 0, 0);
		rb.Sleep();
		rb.angularVelocity = new Vector3(-0.2f, 0, 0);
		Host.Frame();
		Assert.Equal(0.6f, Vol("Seesaw"), 3);
		Assert.InRange(rb.GetComponent<HingeJoint>().angle, 9f, 9.9f);
		Respawn();
		Assert.True(rb.rotation == Quaternion.identity && rb.angularVelocity == Vector3.zero && Vol("Seesaw") == 0f);
	}

	[Fact]
	public void EventAnimationPlaysItsRulesAndHoldsTheResetPoseAtRespawn ()
	{
		Animation anim = null;
		Lv(() => anim = Make<EventAnimation>("Door", e => {
			e.animationRules = new[] { new EventAnimation.AnimProp { triggerIndex = 1, animationName = "Open", soundGroup = "Creak" }, new EventAnimation.AnimProp { triggerIndex = 2, animationName = "Open", reverse = true } };
			e.resetAnimationName = "Open";
			e.resetAnimationTime = 0.1f;
			e.gameObject.AddComponent<Animation>().AddClip(Host.Clip("Open", 0.5f), "Open");
		}).animation);
		AnimationState s = anim["Open"];
		Press(1);
		Host.Frames(10);
		Assert.True(anim.IsPlaying("Open") && Plays("Creak"));
		Assert.Equal(0.2f, s.time, 3);
		Host.Frames(28);
		Assert.InRange(Vol("Creak"), 0.1f, 0.9f);
		Host.Frames(20);
		Assert.True(!anim.isPlaying && !Plays("Creak") && Vol("Creak") == 1f);
		Press(2);
		Host.Frames(10);
		Assert.True(anim.isPlaying && s.speed == -1);
		Assert.Equal(0.3f, s.time, 3);
		Host.Frames(20);
		Assert.True(!anim.isPlaying && s.time == 0f);
		Press(1);
		Host.Frames(5);
		Respawn();
		Host.Frames(5);
		Assert.True(anim.IsPlaying("Open") && !Plays("Creak"));
		Assert.Equal(0.1f, s.time, 3);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void TriggerAnimationPlaysWhenTheBallEnters (bool once)
	{
		Animation anim = null;
		Lv(() => anim = Make<TriggerPlayAnimation>("Cue", t => { t.playOnlyOnce = once; t.gameObject.AddComponent<Animation>().clip = Host.Clip("Pop", 0.2f); }).animation);
		Enter(anim.gameObject, ball);
		Host.Frames(5);
		Assert.True(anim.IsPlaying("Pop"));
		Host.Frames(10);
		Assert.False(anim.isPlaying);
		Enter(anim.gameObject, ball);
		Host.Frames(5);
		Assert.Equal(!once, anim.isPlaying);
	}

	[Fact]
	public void MineCartRunsAfterItsDelayThenOpensItsDoorAndRewindsAtRespawn ()
	{
		Animation anim = null;
		Lv(() => anim = Make<RunMineCart>("Cart", c => { var a = c.gameObject.AddComponent<Animation>(); a.clip = Host.Clip("Running", 0.4f); a.AddClip(Host.Clip("Door Opening", 0.2f), "Door Opening"); }).animation);
		Host.Collide(anim.gameObject, ball, ContactPhase.Enter);
		Host.Frames(3);
		Assert.False(anim.isPlaying);
		Host.Frames(5);
		Assert.True(anim.IsPlaying("Running") && Plays("Minecart"));
		Host.Frames(25);
		Assert.True(anim.IsPlaying("Door Opening") && !Plays("Minecart") && Plays("Lift Stop"));
		Respawn();
		Assert.True(anim["Running"].time == 0f && anim["Door Opening"].time == 0f && anim["Door Opening"].speed == 0f);
		Host.Collide(anim.gameObject, ball, ContactPhase.Enter);
		Host.Frames(10);
		Assert.True(anim["Running"].time > 0f);
	}

	[Fact]
	public void ViewCueShowsOnItsButtonAndHidesAtRespawn ()
	{
		GameObject cue = null;
		Lv(() => cue = Make<ViewCueActivation>("Cue", v => { v.controlID = 4; v.triggeredState = true; }).gameObject);
		Assert.False(cue.activeSelf);
		Press(4);
		Assert.True(cue.activeSelf);
		Respawn();
		Assert.False(cue.activeSelf);
	}
}
