/*
 * Tests hazard and pickup components. Each case builds one level through Load and touches the
 * component with a plain rigidbody tagged Ball or with the spawned player ball. It then checks
 * velocities, drag, poses, sounds and what a Respawn broadcast undoes. Spawned runs two frames and
 * returns the player ball, which the cannon, bubble and gem cases use. Timings count frames of
 * 0.02 s.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class HazardTests : Kit
{
	static T Load<T> (System.Func<T> build)
	{
		T made = default;
		Level(() => made = build());
		return made;
	}

	static Rigidbody Ball () => Make<Rigidbody>("Ball", r => { r.tag = "Ball"; r.useGravity = false; r.gameObject.AddComponent<SphereCollider>(); });

	static Rigidbody Spawned () { Host.Frames(2); return Player.gameObject.rigidbody; }

	static SoundGroupVariation Sound (string g) => Object.FindObjectsOfType<SoundGroupVariation>().FirstOrDefault(v => v.group.name == g);

	static Vector3 V (double x, double y, double z) => new Vector3((float)x, (float)y, (float)z);

	static void Near (Vector3 e, Vector3 a) => Assert.True(Vector3.Distance(e, a) < 2e-3f);

	static void Touch (Component a, Component b, ContactPhase p = 0) => Host.Trigger(a.gameObject, b.gameObject, p);

	static void Respawn (Component b) => Messenger<GameObject>.Broadcast("Respawn", b.gameObject);

	[Fact]
	public void BlowerSetsItsWindSpinsSwaysAndPushesAlongItsAxis ()
	{
		var (ball, fan) = Load(() => (Ball(), Make<Blower>("Fan", f => {
			f.windParticles = Make<ParticleSystem>("Wind");
			f.rotor = new GameObject("Rotor").transform;
			f.force = 2; f.oscillate = true; f.oscillationAngle = 90;
			f.gameObject.AddComponent<CapsuleCollider>().height = 6;
			f.transform.rotation = Quaternion.Euler(0, 30, 0);
		})));
		float[] sway = Enumerable.Range(0, 41).Select(i => { Host.Frame(); return fan.transform.eulerAngles.y; }).ToArray();
		var wind = fan.windParticles;
		// The rotor turns 240 degrees a frame.
		float[] seen = { wind.emissionRate, wind.startLifetime, wind.startSpeed, fan.rotor.eulerAngles.z, sway.Min(), sway.Max() };
		Assert.Equal(new float[] { 4, 3, 2, 120, 30, 120 }, seen.Select(Mathf.Round));
		Touch(fan, ball, ContactPhase.Stay);
		Near(fan.transform.forward * 0.048f, ball.velocity);
	}

	[Fact]
	public void AddBallForcePushesOnEnteringAndWhileItStays ()
	{
		var (ball, push) = Load(() => (Ball(), Make<AddBallForce>("Push", p => p.newForce = V(0, 0, 100))));
		Touch(push, ball);
		// Entering and each Stay add the same 0.04 along z.
		Near(V(0, 0, 0.04), ball.velocity);
		Touch(push, ball, ContactPhase.Stay);
		Near(V(0, 0, 0.08), ball.velocity);
	}

	[Fact]
	public void SlowBallBrakesAFastBallAndGivesItsDragBackWhenSlowOrGone ()
	{
		var (ball, zone) = Load(() => (Ball(), Make<SlowBall>("Slow", s => { s.brakesValue = 3; s.desiredSpeed = 2; })));
		ball.drag = 0.5f;
		Touch(zone, ball);
		// Speeds of 5 and -5 are larger than the desired 2 and get brake drag 3; a speed of 1 gets
		// the ball's own 0.5 back.
		foreach (float speed in new[] { 5, 1, -5 }) {
			ball.velocity = V(0, 0, speed);
			Touch(zone, ball, ContactPhase.Stay);
			Assert.Equal(Mathf.Abs(speed) > 2 ? 3 : 0.5f, ball.drag);
		}
		Touch(zone, ball, ContactPhase.Exit);
		Assert.Equal(0.5f, ball.drag);
	}

	[Fact]
	public void WaterFloatSplashesAndFloatsABallBelowTheBoxTop ()
	{
		var (ball, water) = Load(() => (Ball(), Make<WaterFloat>("Water", w => {
			w.floatHeight = 2; w.bounceDamp = 0.5f; w.newDrag = 1; w.riverForce = Vector3.right;
			w.gameObject.AddComponent<BoxCollider>().size = V(10, 4, 10);
			w.transform.localScale = V(1, 2, 1);
			Make<MasterAudio>("Audio");
		}, V(0, -2, 0))));
		ball.velocity = V(2, 1, 0);
		Touch(water, ball);
		Assert.True(ball.drag == 1 && Sound("Splash").busy);
		Host.Frame();
		// Water top -2 + 4: uplift 9.81 * (2 - 0.5), river 1 / 2, drag 1.
		Near(V(2.01, 1.2943, 0) * 0.98f, ball.velocity);
		Touch(water, ball, ContactPhase.Exit);
		Assert.Equal(0.05f, ball.drag);
		// Float height and river left at 0, the ball at rest at 0, 2 below the water top.
		water.floatHeight = 0; water.riverForce = ball.position = ball.velocity = Vector3.zero;
		Touch(water, ball);
		Host.Frame();
		Near(V(0, 9.81 * 3 * 0.02, 0) * 0.98f, ball.velocity);
	}

	static Cannon MakeCannon ()
	{
		Core();
		return Make<Cannon>("Cannon", c => {
			c.barrel = new GameObject("Barrel");
			c.fire = Make<ParticleSystem>("Fire");
			c.ring = Make<ParticleSystem>("Ring");
			c.moveTime = 1; c.waitTime = 0.5f;
		});
	}

	static bool Aimed (Cannon c, float angle) => Quaternion.AngleAxis(angle, Vector3.right) == c.barrel.transform.localRotation;

	[Fact]
	public void CannonFiresItsFirstSolidBallAndSwingsBackOrARespawnPutsItBack ()
	{
		var (cannon, other, ghost) = Load(() => (MakeCannon(), Ball(), Ball()));
		var ball = Spawned();
		// A trigger collider does not start the cannon: ten frames later there is still no move
		// sound.
		ghost.collider.isTrigger = true;
		Touch(cannon, ghost);
		Host.Frames(10);
		Assert.Null(Sound("Cannon Move"));
		Touch(cannon, ball);
		Host.Frames(25);
		// Halfway through the one-second move, the barrel is at -22.5, half of the way from 0 to
		// -45.
		Assert.True(Aimed(cannon, -22.5f));
		Touch(cannon, other);
		Host.RunUntil(() => ball.velocity != Vector3.zero, 30);
		// Fired at 45 degrees with speed 20: 20 × 0.7071 = 14.1421 both up and forward.
		Near(V(0, 14.1421, 14.1421), ball.velocity);
		Assert.Equal(Vector3.zero, other.velocity);
		Assert.True(Sound("Cannon Move").audio.volume < 1);
		Assert.True(cannon.fire.isPlaying && cannon.ring.isPlaying && Sound("Cannon Fire").busy);
		Respawn(ball);
		Assert.True(Aimed(cannon, 0));
		Touch(cannon, ball);
		Host.Frames(25);
		Assert.True(Aimed(cannon, -22.5f));
		// 25 + 105 frames cover the move, the wait and the swing back to 0.
		Host.Frames(105);
		Assert.True(Aimed(cannon, 0));
		// From a start angle that is not whole, the swing back ends too, and the next ball fires it.
		cannon = Load(() => { var c = MakeCannon(); c.barrel.transform.rotation = Quaternion.Euler(10.1f, 0, 0); return c; });
		ball = Spawned();
		Touch(cannon, ball);
		Host.Frames(130);
		Touch(cannon, ball);
		Host.Frames(25);
		// From 10.1 degrees, halfway to -45 is (10.1 − 45) / 2 = -17.45, so the move starts from
		// the barrel's current angle.
		Assert.True(Aimed(cannon, -17.45f));
	}

	static EvilCube Cube (EvilCube.PathType path, params Vector3[] points) => Make<EvilCube>("Cube", c => {
		c.pathType = path; c.moveTime = c.waitTime = 0.2f; c.waypoints.AddRange(points);
		c.gameObject.AddComponent<BoxCollider>();
		c.gameObject.AddComponent<Rigidbody>().isKinematic = true;
	}, points[0]);

	[Fact]
	public void EvilCubeRollsOverItsEdgeKillsTheBallAndStartsOver ()
	{
		EvilCube cube = Load(() => { Core(V(5, 1, 5)); return Cube(EvilCube.PathType.Loop, Vector3.zero, Vector3.right); });
		Host.Frames(27);
		// Halfway through a roll over its edge, a unit cube's centre rises by 0.7071 − 0.5 =
		// 0.2071 and has moved 0.5 along x.
		Near(V(0.5, 0.2071, 0), cube.transform.position);
		Host.Frames(8);
		Assert.True(Sound("Cube Move").busy);
		var ball = Player.gameObject.transform;
		ball.position = V(9, 1, 9);
		// Hitting the ball sends it to the spawn given to Core and puts the cube back on its first
		// waypoint.
		Host.Collide(cube.gameObject, ball.gameObject, ContactPhase.Enter);
		Near(V(5, 1, 5), ball.position);
		Near(Vector3.zero, cube.transform.position);
	}

	[Fact]
	public void EvilCubeLoopsBackToItsFirstWaypointOrPingPongsBack ()
	{
		Vector3[] square = { Vector3.zero, Vector3.right, V(1, 0, 1), Vector3.forward };
		foreach (var (path, end) in new[] { (EvilCube.PathType.Loop, 0), (EvilCube.PathType.PingPong, 2) }) {
			EvilCube cube = Load(() => { Make<MasterAudio>("Audio"); return Cube(path, square); });
			Host.Frames(95);
			// 95 frames leave a Loop cube back on waypoint 0 and a PingPong cube on waypoint 2, on
			// its way back.
			Near(square[end], cube.transform.position);
		}
	}

	[Fact]
	public void CollisionParentCarriesTheTouchingBallUntilItLeaves ()
	{
		var (ball, floor) = Load(() => (Ball(), Make<CollisionParent>("Floor", p => p.parent = new GameObject("Lift").transform)));
		// While the contact lasts, the ball moves with the parent; after Exit, the parent's move
		// no longer carries it.
		Host.Collide(floor.gameObject, ball.gameObject, ContactPhase.Enter);
		floor.parent.position = Vector3.up;
		Near(Vector3.up, ball.position);
		Host.Collide(floor.gameObject, ball.gameObject, ContactPhase.Exit);
		floor.parent.position = Vector3.zero;
		Near(Vector3.up, ball.position);
	}

	static ParticleSystem Bubbles () => Object.FindObjectOfType<ParticleSystem>();

	[Fact]
	public void BubbleSpawnerBubblesFollowTheBallOnceUntilARespawn ()
	{
		BubbleSpawner spawner = Load(() => {
			Core();
			GameObject bubbles = Host.Asset("Bubbles");
			bubbles.AddComponent<ParticleSystem>();
			new GameObject("Killer").transform.parent = bubbles.transform;
			return Make<BubbleSpawner>("Bubbler", s => { s.particles = bubbles; s.bubbleTime = 0.2f; s.bubbleKillerLevel = s.transform; }, V(0, 7, 0));
		});
		var ball = Spawned();
		Touch(spawner, ball);
		ball.position = V(2, 1, 0);
		Host.Frame();
		Near(V(2, 1, 0), Bubbles().transform.position);
		// The Killer child stays at the spawner's y of 7 while the bubbles follow the ball.
		Near(V(0, 7, 0), Bubbles().transform.GetChild(0).position);
		// bubbleTime 0.2 is ten frames, so 11 frames later the bubbles are gone, and a new touch
		// spawns none until a respawn.
		Host.Frames(11);
		Assert.Null(Bubbles());
		Touch(spawner, ball);
		Assert.Null(Bubbles());
		Respawn(ball);
		Touch(spawner, ball);
		Assert.NotNull(Bubbles());
		Respawn(ball);
		Host.Frame();
		Assert.Null(Bubbles());
	}

	static Collectable Gem ()
	{
		Core();
		var gem = Make<Collectable>("Gem", c => c.collectionTime = 0.5f, V(2, 1, 0));
		gem.gameObject.AddComponent<SphereCollider>().isTrigger = true;
		Make<MeshRenderer>("Shine").transform.parent = gem.transform;
		return gem;
	}

	static int Shown (Collectable g) => (g.GetComponentInChildren<Renderer>().enabled ? 1 : 0) + (g.collider.enabled ? 1 : 0);

	[Fact]
	public void CollectableCountsOnceFliesIntoTheBallAndARespawnUndoesIt ()
	{
		Collectable gem = Load(Gem);
		Assert.Equal(1, Player.totalCollectables);
		var ball = Spawned();
		Touch(gem, ball);
		Assert.True(Sound("Collect").busy);
		Host.Frames(10);
		Touch(gem, ball);
		Assert.Equal(1, Player.collectables);
		// Ten frames are 0.2 s of the 0.5 s flight, or 0.4 of the way: scale 1 − 0.4 = 0.6 and
		// position (2, 1, 0) × 0.6 = (1.2, 0.6, 0), heading for the origin.
		Near(Vector3.one * 0.6f, gem.transform.localScale);
		Near(V(1.2, 0.6, 0), gem.transform.position);
		Host.Frames(16);
		Assert.True(gem.transform.localScale == Vector3.zero && Shown(gem) == 0);
		Respawn(ball);
		Assert.False(Sound("Collect").busy);
		// A respawn restores the gem's scale, renderer, collider and place, and sets the count
		// back to zero.
		Assert.True(gem.transform.localScale == Vector3.one && Shown(gem) == 2 && Player.collectables == 0);
		Near(V(2, 1, 0), gem.transform.position);
	}
}
