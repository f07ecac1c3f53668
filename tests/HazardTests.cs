using UnityEngine;
using Xunit;

public class HazardTests : Kit
{
	static Rigidbody Ball (Vector3 velocity = default(Vector3), Vector3 at = default(Vector3))
	{
		var b = Make<Rigidbody>("Ball", r => { r.useGravity = false; r.velocity = velocity; }, at);
		b.tag = "Ball";
		b.gameObject.AddComponent<SphereCollider>();
		return b;
	}

	/// <summary>The level's ball, once it is made and registered for respawns.</summary>
	static Rigidbody Spawned () { Host.Frames(2); return Player.gameObject.rigidbody; }

	static SoundGroupVariation Sound (string group) { return Object.FindObjectOfType<MasterAudio>().transform.Find(group)?.GetComponentInChildren<SoundGroupVariation>(); }

	static Vector3 V (double x, double y, double z) { return new Vector3((float)x, (float)y, (float)z); }

	static void Near (Vector3 expected, Vector3 actual) { Assert.True(Vector3.Distance(expected, actual) < 2e-3f, expected.ToString("F3") + " " + actual.ToString("F3")); }

	static void Touch (Component a, Component b, ContactPhase phase = ContactPhase.Enter) { Host.Trigger(a.gameObject, b.gameObject, phase); }

	static void Respawn (Component ball) { Messenger<GameObject>.Broadcast("Respawn", ball.gameObject); }

	[Fact]
	public void BlowerSetsItsWindSpinsSwaysAndPushesAlongItsTurnedAxis ()
	{
		Blower fan = null;
		Rigidbody ball = null;
		Level(() => {
			ball = Ball();
			fan = Make<Blower>("Fan", f => {
				f.force = 2;
				f.windParticles = Make<ParticleSystem>("Wind");
				f.rotor = new GameObject("Rotor").transform;
				f.oscillate = true;
				f.oscillationAngle = 90;
			});
			fan.gameObject.AddComponent<CapsuleCollider>().height = 5;
			fan.transform.rotation = Quaternion.Euler(0, 30, 0);
		});
		Host.Frame();
		ParticleSystem wind = fan.windParticles;
		Assert.Equal(new[] { 4, 2.5f, 2 }, new[] { wind.emissionRate, wind.startLifetime, wind.startSpeed });
		Assert.InRange(fan.rotor.eulerAngles.z, 239.9f, 240.1f);
		float low = 360, high = 0;
		for (int i = 0; i < 40; i++, Host.Frame()) {
			low = Mathf.Min(low, fan.transform.eulerAngles.y);
			high = Mathf.Max(high, fan.transform.eulerAngles.y);
		}
		Assert.InRange(low, 29.9f, 31);
		Assert.InRange(high, 119, 120.1f);
		Touch(fan, ball, ContactPhase.Stay);
		Near(fan.transform.forward * 120 * 0.02f * 0.02f, ball.velocity);
	}

	[Fact]
	public void AddBallForcePushesOnEnteringAndWhileItStays ()
	{
		Rigidbody ball = null;
		AddBallForce push = null;
		Level(() => { ball = Ball(); push = Make<AddBallForce>("Push", p => p.newForce = V(0, 0, 100)); });
		Touch(push, ball);
		Near(V(0, 0, 0.04), ball.velocity);
		Touch(push, ball, ContactPhase.Stay);
		Near(V(0, 0, 0.08), ball.velocity);
	}

	[Fact]
	public void SlowBallBrakesAFastBallAndGivesItsDragBackWhenSlowOrGone ()
	{
		Rigidbody ball = null;
		SlowBall zone = null;
		Level(() => {
			ball = Ball(V(0, 0, 5));
			ball.drag = 0.5f;
			zone = Make<SlowBall>("Slow", s => { s.brakesValue = 3; s.desiredSpeed = 2; });
		});
		Touch(zone, ball);
		foreach (float speed in new[] { 5, 1, 5 }) {
			ball.velocity = V(0, 0, speed);
			Touch(zone, ball, ContactPhase.Stay);
			Assert.Equal(speed > 2 ? 3 : 0.5f, ball.drag);
		}
		Touch(zone, ball, ContactPhase.Exit);
		Assert.Equal(0.5f, ball.drag);
	}

	[Fact]
	public void WaterFloatSplashesAndFloatsABallUnderTheBoxTop ()
	{
		Rigidbody ball = null;
		WaterFloat water = null;
		Level(() => {
			Make<MasterAudio>("Audio");
			ball = Ball(V(2, 1, 0), V(0, 3, 0));
			water = Make<WaterFloat>("Water", w => { w.floatHeight = 2; w.bounceDamp = 0.5f; w.newDrag = 1; w.riverForce = Vector3.right; }, Vector3.up);
			water.gameObject.AddComponent<BoxCollider>().size = V(10, 4, 10);
			water.transform.localScale = V(1, 2, 1);
		});
		Touch(water, ball);
		Assert.Equal(1, ball.drag);
		Assert.True(Sound("Splash").busy);
		Host.Frame();
		// Water at 1 + 4: uplift 9.81 * (2 - 1 * 0.5), river 1 / 2, then the drag of 1.
		Near(V(2.01, 1.2943, 0) * 0.98f, ball.velocity);
		Touch(water, ball, ContactPhase.Exit);
		Assert.Equal(0.05f, ball.drag);
	}

	static Cannon MakeCannon ()
	{
		return Make<Cannon>("Cannon", c => {
			c.barrel = new GameObject("Barrel");
			c.fire = Make<ParticleSystem>("Fire");
			c.ring = Make<ParticleSystem>("Ring");
			c.moveTime = 1;
			c.waitTime = 0.5f;
		});
	}

	static bool Aimed (Cannon c, float angle) { return Quaternion.AngleAxis(angle, Vector3.right) == c.barrel.transform.localRotation; }

	[Fact]
	public void CannonSwingsFiresTheBallAlongItsBarrelAndSwingsBack ()
	{
		Cannon cannon = null;
		Level(() => { Core(Vector3.up); cannon = MakeCannon(); });
		Rigidbody ball = Spawned();
		Touch(cannon, ball);
		Host.Frames(25);
		Assert.True(Aimed(cannon, -22.5f));
		Assert.Equal(1, Sound("Cannon Move").audio.volume);
		Assert.True(Host.RunUntil(() => ball.velocity != Vector3.zero, 30));
		Near(V(0, 14.1421, 14.1421), ball.velocity);
		Assert.True(Sound("Cannon Move").audio.volume < 1);
		Assert.True(cannon.fire.isPlaying && cannon.ring.isPlaying && Sound("Cannon Fire").busy);
		Host.Frames(80);
		Assert.True(Aimed(cannon, 0));
	}

	[Fact]
	public void CannonIgnoresTriggersAndASecondBallAndARespawnRearmsIt ()
	{
		Cannon cannon = null;
		Rigidbody other = null, ghost = null;
		Level(() => { Core(Vector3.up); cannon = MakeCannon(); other = Ball(); ghost = Ball(); });
		Rigidbody ball = Spawned();
		ghost.collider.isTrigger = true;
		Touch(cannon, ghost);
		Host.Frames(10);
		Assert.Null(Sound("Cannon Move"));
		Touch(cannon, ball);
		Host.Frames(10);
		Touch(cannon, other);
		Host.Frames(45);
		Assert.Equal(Vector3.zero, other.velocity);
		Assert.NotEqual(Vector3.zero, ball.velocity);
		Respawn(ball);
		Assert.True(Aimed(cannon, 0));
		Touch(cannon, ball);
		Host.Frames(25);
		Assert.True(Aimed(cannon, -22.5f));
	}

	static EvilCube Cube (EvilCube.PathType path, params Vector3[] waypoints)
	{
		var cube = Make<EvilCube>("Cube", c => { c.pathType = path; c.moveTime = c.waitTime = 0.2f; c.waypoints.AddRange(waypoints); }, waypoints[0]);
		cube.gameObject.AddComponent<BoxCollider>();
		cube.gameObject.AddComponent<Rigidbody>().isKinematic = true;
		return cube;
	}

	[Fact]
	public void EvilCubeRollsOverItsEdgeAndKillsTheBallThenStartsOver ()
	{
		EvilCube cube = null;
		Level(() => { Core(V(5, 1, 5)); cube = Cube(EvilCube.PathType.Loop, V(0, 0.5, 0), V(1, 0.5, 0)); });
		Host.Frames(27);
		Near(V(0.5, 0.7071, 0), cube.transform.position);
		Host.Frames(8);
		Near(V(1, 0.5, 0), cube.transform.position);
		Assert.True(Sound("Cube Move").busy);
		Transform ball = Player.gameObject.transform;
		ball.position = V(9, 1, 9);
		Host.Collide(cube.gameObject, ball.gameObject, ContactPhase.Enter);
		Near(V(5, 1, 5), ball.position);
		Near(V(0, 0.5, 0), cube.transform.position);
	}

	int[] Rolls (EvilCube.PathType path, Vector3[] points)
	{
		EvilCube cube = null;
		Level(() => { Make<MasterAudio>("Audio"); cube = Cube(path, points); });
		Host.Frames(15);
		var at = new int[5];
		for (int i = 0; i < at.Length; i++) {
			Host.Frames(20);
			at[i] = System.Array.FindIndex(points, p => Vector3.Distance(p, cube.transform.position) < 0.01f);
		}
		return at;
	}

	[Fact]
	public void EvilCubeLoopsBackToItsFirstWaypointOrPingPongsBack ()
	{
		Vector3[] square = { V(0, 0.5, 0), V(1, 0.5, 0), V(1, 0.5, 1), V(0, 0.5, 1) };
		Assert.Equal(new[] { 1, 2, 3, 0, 1 }, Rolls(EvilCube.PathType.Loop, square));
		Assert.Equal(new[] { 1, 2, 3, 2, 1 }, Rolls(EvilCube.PathType.PingPong, square));
	}

	[Fact]
	public void CollisionParentCarriesTheTouchingBallUntilItLeaves ()
	{
		Rigidbody ball = null;
		CollisionParent floor = null;
		Level(() => { ball = Ball(); floor = Make<CollisionParent>("Floor", p => p.parent = new GameObject("Lift").transform); });
		Host.Collide(floor.gameObject, ball.gameObject, ContactPhase.Enter);
		floor.parent.position = Vector3.up;
		Near(Vector3.up, ball.position);
		Host.Collide(floor.gameObject, ball.gameObject, ContactPhase.Exit);
		floor.parent.position = Vector3.zero;
		Near(Vector3.up, ball.position);
	}

	[Fact]
	public void BubbleSpawnerBubblesFollowTheBallOnceUntilARespawn ()
	{
		BubbleSpawner spawner = null;
		Level(() => {
			Core(Vector3.up);
			GameObject bubbles = Host.Asset("Bubbles");
			bubbles.AddComponent<ParticleSystem>();
			new GameObject("Killer").transform.parent = bubbles.transform;
			spawner = Make<BubbleSpawner>("Bubbler", s => { s.particles = bubbles; s.bubbleTime = 0.2f; s.bubbleKillerLevel = new GameObject("Surface").transform; });
			spawner.bubbleKillerLevel.position = V(0, 7, 0);
		});
		Rigidbody ball = Spawned();
		Touch(spawner, ball);
		ball.position = V(2, 1, 0);
		Host.Frame();
		Transform made = Object.FindObjectOfType<ParticleSystem>().transform;
		Near(V(2, 1, 0), made.position);
		Near(V(0, 7, 0), made.GetChild(0).position);
		Host.Frames(11);
		Assert.Null(Object.FindObjectOfType<ParticleSystem>());
		Touch(spawner, ball);
		Assert.Null(Object.FindObjectOfType<ParticleSystem>());
		Respawn(ball);
		Touch(spawner, ball);
		Assert.NotNull(Object.FindObjectOfType<ParticleSystem>());
	}

	static Collectable Gem ()
	{
		var gem = Make<Collectable>("Gem", c => c.collectionTime = 0.5f, V(2, 1, 0));
		gem.gameObject.AddComponent<SphereCollider>().isTrigger = true;
		Make<MeshRenderer>("Shine").transform.parent = gem.transform;
		return gem;
	}

	static bool Shown (Collectable gem) { return gem.transform.GetChild(0).renderer.enabled && gem.collider.enabled; }

	[Fact]
	public void CollectableIsCountedThenShrinksIntoTheBallAndHides ()
	{
		Collectable gem = null;
		Level(() => { Core(Vector3.up); gem = Gem(); });
		Assert.Equal(1, Player.totalCollectables);
		Touch(gem, Spawned());
		Assert.Equal(1, Player.collectables);
		Assert.True(Sound("Collect").busy);
		Host.Frames(10);
		Near(Vector3.one * 0.6f, gem.transform.localScale);
		Near(V(1.2, 1, 0), gem.transform.position);
		Host.Frames(16);
		Near(Vector3.zero, gem.transform.localScale);
		Near(Vector3.up, gem.transform.position);
		Assert.False(Shown(gem));
	}

	[Fact]
	public void CollectableCountsOncePerLifeAndARespawnUndoesThePickup ()
	{
		Collectable gem = null;
		Level(() => { Core(Vector3.up); gem = Gem(); });
		Rigidbody ball = Spawned();
		Touch(gem, ball);
		Host.Frame();
		Touch(gem, ball);
		Host.Frames(30);
		Assert.Equal(1, Player.collectables);
		Respawn(ball);
		Assert.Equal(0, Player.collectables);
		Assert.False(Sound("Collect").busy);
		Near(V(2, 1, 0), gem.transform.position);
		Near(Vector3.one, gem.transform.localScale);
		Assert.True(Shown(gem));
		Touch(gem, ball);
		Assert.Equal(1, Player.collectables);
	}
}
