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
}
