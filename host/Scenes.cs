/*
 * Stand-in for the game's Unity scenes and prefabs, which are not written: level 0 (the persistent
 * GameManager with the player and the services), level 1 (the solo run) and level 2 (online), and
 * the prefabs Obstacle, Finish, ShockWaveExplosion and OnlinePlayer. Materials are blank
 * placeholders named after their art.
 */
using UnityEngine;

public static class Scenes
{
	/// <summary>A fresh start of the player: prefabs registered, level 0 built.</summary>
	public static void Load()
	{
		Engine.Reset();
		Engine.RegisterPrefabs(Prefabs);
		Engine.levelBuilder = Build;
		Engine.LoadLevel(0);
	}

	static GameObject Child(GameObject parent, string name, float x = 0, float y = 0)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent == null ? null : parent.transform;
		go.transform.localPosition = new Vector3(x, y, 0);
		return go;
	}

	static BoxCollider Box(GameObject go, string tag, float width, float height, bool trigger)
	{
		go.tag = tag;
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = new Vector3(width, height, 1);
		box.isTrigger = trigger;
		return box;
	}

	static void Skins(out Material defaultMat, out Material[] skins)
	{
		defaultMat = new Material("Default");
		skins = new[] { new Material("Bronze"), new Material("Silver"), new Material("Gold"), new Material("Platinum"), new Material("Diamond") };
	}

	static void Prefabs()
	{
		GameObject obstacle = Child(null, "Obstacle");
		obstacle.AddComponent<Rigidbody>();
		Obstacle script = obstacle.AddComponent<Obstacle>();
		script.obstacle = obstacle;
		script.spawnDelay = 1e9f;
		// A gap 2.5 wide centred 8.05 left of the root, between parts that reach past the walls.
		foreach (GameObject part in new[] { Child(obstacle, "ObstaclePart 1", -14.3f), Child(obstacle, "ObstaclePart 2", -1.8f) })
		{
			Box(part, "obstacle", 10, 0.6f, false);
			part.AddComponent<Renderer>().material = Resources.Load("AsteroidsRock") as Material;
		}
		Box(Child(obstacle, "Gap", -8.05f), "trigger", 2.5f, 0.6f, true);

		Box(Child(null, "Finish"), "Finish", 100, 1, true);
		Child(null, "ShockWaveExplosion").AddComponent<Renderer>().material = new Material("ShockWave");

		GameObject online = Child(null, "OnlinePlayer");
		online.AddComponent<Rigidbody>();
		online.AddComponent<Renderer>().material = new Material("Ship");
		GameObject onlineTexture = Child(online, "OnlineTexture");
		onlineTexture.AddComponent<Renderer>();
		OnlineTextureChange change = onlineTexture.AddComponent<OnlineTextureChange>();
		Material[] skins;
		Skins(out change.defaultMat, out skins);
		onlineTexture.renderer.material = change.defaultMat;
		change.Bronze = skins[0]; change.Silver = skins[1]; change.Gold = skins[2]; change.Platinum = skins[3]; change.Diamond = skins[4];
	}

	static void Build(int level)
	{
		if (level == 0)
		{
			GameObject manager = Child(null, "GameManager");
			manager.AddComponent<StateManager>();
			manager.AddComponent<InterstitialScript>();
			manager.AddComponent<GamesCounter>();
			manager.AddComponent<AudioSource>();
			GameObject player = Child(manager, "Player");
			player.AddComponent<Rigidbody>();
			Box(player, "Player", 1, 1, false);
			player.AddComponent<Renderer>().material = new Material("Ship");
			player.AddComponent<AudioSource>();
			AudioScript sounds = player.AddComponent<AudioScript>();
			sounds.click = new AudioClip("click");
			sounds.explosion = new AudioClip("explosion");
			PlayerControl control = player.AddComponent<PlayerControl>();
			control.ForceObj = Child(manager, "ForceObj");
			control.RezultObj = Child(manager, "RezultObj");
			control.explosion = Engine.prefabs["ShockWaveExplosion"];
			GameObject texture = Child(player, "Texture");
			texture.AddComponent<Renderer>();
			TextureChoose choose = texture.AddComponent<TextureChoose>();
			Material[] skins;
			Skins(out choose.defaultMat, out skins);
			choose.Bronze = skins[0]; choose.Silver = skins[1]; choose.Gold = skins[2]; choose.Platinum = skins[3]; choose.Diamond = skins[4];
			Child(player, "SmokeTrail").AddComponent<ParticleEmitter>();
			Child(manager, "Option").AddComponent<OptionScript>();
			choose.cloudConnected = Child(manager, "Cloud").AddComponent<CloudConnected>();
			Child(manager, "StoreManager").AddComponent<IAPScript>();
			Child(manager, "Main Camera").AddComponent<AudioSource>();
			Child(manager, "BackgroundCamera");
			Child(manager, "BackgroundSpace");
		}
		if (level == 1)
		{
			Obstacle spawner = Child(null, "Obstacles").AddComponent<Obstacle>();
			spawner.obstaclePrefab = Engine.prefabs["Obstacle"];
			spawner.numberOfObstacles = 2;
			spawner.spawnDelay = 0;
			spawner.respawnPosition = -2;
			Box(Child(null, "Wall", -4), "Wall", 1, 40, true);
			Box(Child(null, "Wall", 4), "Wall", 1, 40, true);
		}
	}
}
