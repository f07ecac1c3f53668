/*
 * Tests the player ball from end to end: each test builds a level through Play, whose callback may
 * add objects or change the spawn point's ball prefab before the first frame. The test then moves
 * the ball, sends Messenger broadcasts such as "DeathEffect", "ButtonActivated" and "PauseBall",
 * runs more frames and reads back positions, velocities and states. Every respawn check compares
 * against the shared spawn of (0, 1, 0). Timings assume 0.02 s a frame, as the last test shows:
 * Play's one frame plus 49 more give a level time of 1.
 */
using PigeonCoopToolkit.Effects.Trails;
using UnityEngine;
using Xunit;

public class BallTests : Kit
{
	static readonly Vector3 spawn = new Vector3(0, 1, 0);

	/// <summary>Loads a level with a spawn point at (0, 1, 0) and more objects, runs its first frame; gives the ball.</summary>
	static GameObject Play (System.Action<SpawnPoint> more = null)
	{
		Level(() => {
			SpawnPoint s = Core(spawn);
			// The camera starts 3 above and 5 behind the spawn, an offset of (0, 3, -5) that the
			// first test expects it to keep.
			Make<CameraFollow>("Camera", null, new Vector3(0, 4, -5));
			more?.Invoke(s);
		});
		Host.Frame();
		return Player.gameObject;
	}

	static void Near (Vector3 expected, Vector3 actual) { Assert.True(expected == actual, expected + " != " + actual); }

	/// <summary>
	/// The respawn checks after Die run with no frame in between, so this broadcast has to reset
	/// the ball and the level at once.
	/// </summary>
	static void Die (GameObject go) { Messenger<GameObject>.Broadcast("DeathEffect", go); }

	[Fact]
	public void TheSpawnPointSpawnsTheBallAndTheCameraFollowsIt ()
	{
		GameObject ball = Play(s => s.ballPrefab.AddComponent<RigidbodySound>());
		Assert.DoesNotContain(Host.log, l => l.StartsWith("Exception"));
		Assert.NotNull(ball.GetComponent<RollBall>());
		Near(spawn, ball.transform.position);
		ball.transform.position = new Vector3(3, 1, 2);
		Host.Frame();
		// The ball's new place (3, 1, 2) plus the kept offset (0, 3, -5) gives (3, 4, -3) after
		// one frame.
		Near(new Vector3(3, 4, -3), Object.FindObjectOfType<CameraFollow>().transform.position);
	}

	[Theory, InlineData(false), InlineData(true)]
	public void TheBallWearsItsMarbleAndTheLevelsTrail (bool ownMarble)
	{
		persistantDataManager.gameData.selectedMarble = "Cats Eye 2";
		GameObject trail = Host.Asset("Snow");
		trail.AddComponent<SnowTrail>();
		GameObject ball = Play(s => {
			LevelInfo.Instance.trail = trail;
			if (ownMarble) s.ballPrefab.GetComponent<RollBall>().marblePrefab = Host.Asset("Red");
		});
		// A marble set on the ball prefab takes the place of the selection saved in gameData.
		Assert.Equal(ownMarble ? "Red(Clone)" : "Cats Eye 2(Clone)", ball.transform.GetChild(0).name);
		Assert.Same(ball.GetComponent<RollBall>(), Object.FindObjectOfType<SnowTrail>().rBall);
	}

	[Theory, InlineData(true), InlineData(false)]
	public void OnTheGroundTheTiltSteersTheBallOnlyWhileControlIsOn (bool control)
	{
		GameObject ball = Play(s => LevelInfo.Instance.playerControl = control);
		Host.Collide(ball, Make<BoxCollider>("Floor", b => b.tag = "Ground").gameObject, ContactPhase.Enter);
		// Tilt x 0.5 and y 0.8: with control on, the ball must move toward +x with a larger +z
		// part; with control off, its velocity must stay exactly zero.
		Input.acceleration = new Vector3(0.5f, 0.8f, 0);
		Host.Frames(10);
		Vector3 v = ball.rigidbody.velocity;
		Assert.Equal(control, v.x > 0 && v.z > v.x);
		if (!control) Near(Vector3.zero, v);
	}

	[Fact]
	public void InTheAirTheBallTurnsWithItsFlightAndTheTiltDoesNotSteerIt ()
	{
		Rigidbody rb = Play().rigidbody;
		// Thrown sideways with no ground contact, the ball keeps its velocity under the tilt, and
		// its spin about z turns negative, the sign for rolling toward +x (up × +x = -z).
		rb.velocity = new Vector3(2, 0, 0);
		Input.acceleration = new Vector3(0, 1, 0);
		Host.Frames(5);
		Near(new Vector3(2, 0, 0), rb.velocity);
		Assert.True(rb.angularVelocity.z < 0);
		Assert.True(rb.rotation != Quaternion.identity);
	}

	[Theory, InlineData(0), InlineData(1), InlineData(2)]
	public void EachDeathSendsTheBallBackToItsSpawn (int death)
	{
		GameObject ball = Play();
		Rigidbody rb = ball.rigidbody;
		ball.transform.position = new Vector3(4, 1, 0);
		rb.velocity = new Vector3(3, 0, 0);
		GameObject wall = Make<BoxCollider>("Wall").gameObject;
		// The three deaths are a fall below y 0 under gravity within 100 frames, a touch on a
		// collider tagged "Respawn", and, with the wall left untagged, the extra contact values
		// passed to Host.Collide.
		if (death == 0) {
			rb.useGravity = true;
			Assert.True(Host.RunUntil(() => ball.transform.position.y < 0, 100));
		} else if (death == 1) {
			wall.tag = "Respawn";
			Host.Collide(ball, wall, ContactPhase.Enter);
		} else
			Host.Collide(ball, wall, ContactPhase.Enter, new Vector3(0, 12, 0), Vector3.up);
		Host.Frame();
		// Whatever the death, one frame later the ball is within 0.01 of the spawn and its x speed
		// of 3 is gone.
		Assert.True(Vector3.Distance(spawn, ball.transform.position) < 0.01f);
		Assert.Equal(0f, rb.velocity.x);
	}

	[Theory, InlineData(true), InlineData(false)]
	public void TheBallsRespawnResetsTheLevelAndAnothersLeavesItAlone (bool ofBall)
	{
		Transform door = null;
		Rigidbody crate = null;
		GameObject cue = null, other = null;
		GameObject ball = Play(s => {
			door = Make<ResetPositionOnRespawn>("Door", null, new Vector3(2, 0, 0)).transform;
			// Falling at 10 per second for 0.02 s, the crate goes from -99.9 to -100.1, past the
			// -100 that the check uses, and the check then expects it to be kinematic.
			crate = Make<ResetRigidbodyOnRespawn>("Crate", null, new Vector3(0, -99.9f, 0)).rigidbody;
			crate.useGravity = false;
			crate.velocity = new Vector3(0, -10, 0);
			cue = Make<ViewCueActivation>("Cue", c => { c.controlID = 4; c.triggeredState = true; }).gameObject;
			// This is a second ball from the same prefab: its death respawns it but must leave the
			// door, the crate and the cue as they are.
			other = (GameObject)Object.Instantiate(s.ballPrefab, spawn, Quaternion.identity);
		});
		Assert.False(cue.activeSelf);
		Messenger<int>.Broadcast("ButtonActivated", 4);
		Assert.True(cue.activeSelf);
		Host.Frame();
		Assert.True(crate.isKinematic);
		Assert.True(crate.position.y < -100);
		door.position = Vector3.one;
		other.transform.position = ball.transform.position = new Vector3(5, 1, 0);
		Die(ofBall ? ball : other);
		Near(spawn, (ofBall ? ball : other).transform.position);
		Assert.Equal(ofBall, door.position == new Vector3(2, 0, 0));
		Assert.Equal(ofBall, !crate.isKinematic && crate.velocity == Vector3.zero);
		Assert.Equal(ofBall, !cue.activeSelf);
	}

	[Fact]
	public void OnSnowTheTrailFollowsTheBallAndARespawnClearsIt ()
	{
		GameObject t = Host.Asset("Snow Trail");
		t.AddComponent<SnowTrail>().trail = t.AddComponent<Trail>();
		BoxCollider snow = null;
		GameObject ball = Play(s => {
			LevelInfo.Instance.trail = t;
			snow = Make<BoxCollider>("Snow", b => b.size = new Vector3(20, 1, 20), new Vector3(0, 0.4f, 0));
			snow.tag = "Ground";
			// The snow is tagged Ground and is on the Trail layer; after the ball rolls at 1 along
			// x for five frames, the trail emits, holds points and has moved past x 0.
			snow.gameObject.layer = LayerMask.NameToLayer("Trail");
		});
		Host.Collide(ball, snow.gameObject, ContactPhase.Enter);
		ball.rigidbody.velocity = new Vector3(1, 0, 0);
		Host.Frames(5);
		SnowTrail st = Object.FindObjectOfType<SnowTrail>();
		Assert.True(st.trail.Emit);
		Assert.NotEmpty(st.trail.points);
		Assert.True(st.transform.position.x > 0);
		Die(ball);
		Assert.Empty(st.trail.points);
	}

	[Fact]
	public void AShakeTriggerShakesTheCameraForAsLongAsItsCurve ()
	{
		Play(s => Make<ShakeTrigger>("Quake", q => {
			q.shakeCamera = true;
			q.controlID = 3;
			// The amount stays 1 from time 0 to 1, so the shake lasts one second, or 50 frames; 1
			// + 60 frames later the camera is back where it stood.
			q.shakeAmount = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1));
			q.shakeSpeed = new AnimationCurve(new Keyframe(0, 20));
		}));
		Transform cam = Object.FindObjectOfType<CameraFollow>().transform;
		Vector3 still = cam.position;
		Messenger<int>.Broadcast("ButtonActivated", 3);
		Host.Frame();
		Assert.True(Vector3.Distance(still, cam.position) > 0.5f);
		Host.Frames(60);
		Near(still, cam.position);
	}

	[Fact]
	public void PauseBallHoldsTheBallAndResumingGivesBackItsMotion ()
	{
		GameObject ball = Play();
		ball.rigidbody.velocity = new Vector3(1, 0, 0);
		// While paused, the ball stays at the spawn despite its velocity; unpausing gives back (1,
		// 0, 0) and the ball moves on toward +x.
		Messenger<GameObject, bool>.Broadcast("PauseBall", ball, true);
		Host.Frames(5);
		Near(spawn, ball.transform.position);
		Messenger<GameObject, bool>.Broadcast("PauseBall", ball, false);
		Host.Frames(5);
		Near(new Vector3(1, 0, 0), ball.rigidbody.velocity);
		Assert.True(ball.transform.position.x > 0);
	}

	[Fact]
	public void TheTimerRunsFromTheSpawnAndStopsAtTheWin ()
	{
		Play();
		Host.Frames(49);
		Assert.Equal(1f, Player.levelTime, 3);
		// A winning status stops the clock, so ten more frames leave it at 1.
		Player.levelStatus = levelStatus.gold;
		Host.Frames(10);
		Assert.Equal(1f, Player.levelTime, 3);
	}
}
