using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the host afresh, with a save folder of its own, and builds its scene as a level does.
/// </summary>
public abstract class Kit : IDisposable
{
	readonly string saves = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

	protected Kit ()
	{
		Host.Reset();
		Application.persistentDataPath = saves;
		persistantDataManager.gameData = null;
		Player.clear();
		Player.gameObject = null;
		MasterAudio.MasterVolumeLevel = MasterAudio.PlaylistMasterVolume = 1f;
	}

	public void Dispose ()
	{
		Host.Reset();
		if (Directory.Exists(saves)) Directory.Delete(saves, true);
	}

	/// <summary>Registers a level and loads it, as the player does.</summary>
	protected static void Level (Action build, int index = 2, string name = "Tutorial")
	{
		Host.AddLevel(index, name, build);
		Host.Start(index);
	}

	protected static T Make<T> (string name, Action<T> setup = null, Vector3 position = default(Vector3)) where T : Component
	{
		var go = new GameObject(name);
		go.transform.position = position;
		T c = go.AddComponent<T>();
		setup?.Invoke(c);
		return c;
	}

	/// <summary>A trigger box in the scene.</summary>
	protected static GameObject Box (string name, Vector3 position = default(Vector3))
	{
		BoxCollider box = Make<BoxCollider>(name, null, position);
		box.isTrigger = true;
		return box.gameObject;
	}

	/// <summary>The ball prefab: a body with a sphere collider, tagged Ball, rolled by RollBall.</summary>
	protected static GameObject BallPrefab ()
	{
		GameObject ball = Host.Asset("Ball");
		ball.tag = "Ball";
		ball.AddComponent<Rigidbody>().useGravity = false;
		ball.AddComponent<SphereCollider>();
		ball.AddComponent<RollBall>();
		return ball;
	}

	/// <summary>What every level holds: the audio object, LevelInfo and a SpawnPoint with the ball prefab.</summary>
	protected static SpawnPoint Core (Vector3 spawn = default(Vector3))
	{
		Make<MasterAudio>("Audio");
		Make<LevelInfo>("LevelInfo");
		return Make<SpawnPoint>("Spawn", s => s.ballPrefab = BallPrefab(), spawn);
	}

	protected static void Enter (GameObject a, GameObject b) { Host.Trigger(a, b, ContactPhase.Enter); }
	protected static void Exit (GameObject a, GameObject b) { Host.Trigger(a, b, ContactPhase.Exit); }
}
