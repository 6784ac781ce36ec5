// The start: plays the host's part for one level built in code. It runs a few seconds of frames
// with scripted input, sends the level's events to "GameObjectManager" as the game's other objects
// would, and prints what happened.
using System;
using System.Collections;
using UnityEngine;

static class Program
{
	static void Main()
	{
		Console.WriteLine("Save folder: " + Application.persistentDataPath);

		GameObject ground = new GameObject("Ground");
		// A box 1 high centred at y -0.5 puts its top at y 0; 40 wide around x 10, it spans x -10
		// to 30, under both the spawn at x 0 and the enemy at x 14.
		ground.transform.position = new Vector3(10, -0.5f, 0);
		ground.AddComponent<BoxCollider>().size = new Vector3(40, 1, 4);

		GameObject spawn = new GameObject("SpawnPoint");
		spawn.transform.position = new Vector3(0, 3, 0);
		GameObject hero = new GameObject("HRO");
		// The hero stays inactive while its components are added, so its behaviours wake only
		// after the tag and spawnPoint are set.
		hero.active = false;
		hero.tag = "Player";
		hero.AddComponent<Controller2D>().spawnPoint = spawn.transform;
		hero.active = true;

		GameObject enemy = new GameObject("Enemy");
		enemy.active = false;
		enemy.transform.position = new Vector3(14, 1, 0);
		Animation anims = enemy.AddComponent<Animation>();
		// Four looping half-second clips are registered under these names on the enemy's
		// Animation.
		foreach(string clip in new[] { "walk", "run", "idle", "chaseAnticipation" })
			anims.AddClip(new AnimationClip { length = 0.5f, wrapMode = WrapMode.Loop }, clip);
		enemy.AddComponent<AudioSource>();
		EnemyController2D ai = enemy.AddComponent<EnemyController2D>();
		ai.AIType = EnemyController2D.AITypes.wander;
		ai.intitialLinearDirection = EnemyController2D.LinearDirections.right;
		enemy.active = true;
		// The trigger sits at x 29.5, half a unit inside the ground's right end at x 30, so a
		// right-moving enemy touches it before the ground runs out.
		AddEdgeMarker(new Vector3(29.5f, 1, 0), EdgeMarker.Sides.right);

		GameObject cam = new GameObject("CAM");
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0, 2, -20);
		cam.AddComponent<Camera>();
		new GameObject("Manager").AddComponent<OscuraGameObjectManager>();
		new GameObject("Records").AddComponent<GameDataManagerWrapper>();
		GameObject level = new GameObject("00_LevelAttributes");
		OscuraLevelAttributes attributes = level.AddComponent<OscuraLevelAttributes>();
		attributes.NumShards = 6;
		attributes.NumCogs = 2;

		// This first frame runs Start on everything built above before any level event is sent.
		Host.Step();
		GameObject records = GameObject.Find("GameObjectManager");
		// The level id 1 travels as the single element of the ArrayList.
		records.SendMessage("OnLevelBegun", new ArrayList { 1 });

		Console.WriteLine("Frame  time   HRO position          enemy state");
		Input.SetAxis("Horizontal", 1f);
		Vector3 last = hero.transform.position;
		int deaths = 0;
		// 240 frames at the default 1/60 s each make 4 seconds of play.
		for(int frame = 1; frame <= 240; frame++)
		{
			// Jump is held for exactly one frame at frames 100 and 112, so each press starts and
			// ends within that frame.
			Input.SetButton("Jump", frame == 100 || frame == 112);
			Host.Step();
			// A move of more than 1 unit within one frame is counted as a death and respawn; right
			// input then stops, so the hero stands still afterwards.
			if(Vector3.Distance(hero.transform.position, last) > 1f)
			{
				deaths++;
				Console.WriteLine("  HRO died and respawned at " + hero.transform.position);
				records.SendMessage("OnPlayerDeath", new ArrayList { "Enemy" });
				Input.SetAxis("Horizontal", 0f);
			}
			last = hero.transform.position;
			// A row prints every 30th frame and on both jump frames.
			if(frame % 30 == 0 || frame == 100 || frame == 112)
				Console.WriteLine(string.Format("{0,5}  {1,4:F2}s  {2,-20}  {3}{4}", frame, Time.time, hero.transform.position,
					ai ? ai.GetState().ToString() : "(gone)", hero.GetComponent<CharacterController>().isGrounded ? "" : "   HRO in the air"));
			// Frames 40, 80 and so on up to 240 give 6 shards, matching NumShards.
			if(frame % 40 == 0)
				records.SendMessage("OnShardCollected", new ArrayList { 1 });
			// Two cogs, "cog-50" and "cog-150", match NumCogs.
			if(frame == 50 || frame == 150)
				records.SendMessage("OnCogCollected", new ArrayList { "cog-" + frame });
		}

		// The completion event carries the level attributes object.
		records.SendMessage("OnLevelCompleted", new ArrayList { level });
		GameDataManager.Instance.SaveCurrentLevelData();
		ProtoTest.ScoreAttributesVO run = GameDataManager.Instance.CurrentScoreAttributes;
		Console.WriteLine("Deaths: " + deaths + " (recorded " + run.NumDeaths + "), shards " + run.ShardsCollected + "/" + attributes.NumShards
			+ ", cogs " + run.CogsCollected.Count + "/" + attributes.NumCogs);
		Console.WriteLine("Score: " + run.Score + ", stars: " + run.Rating + " of 4, time " + run.TimeTaken.ToString("F2") + "s");
		Console.WriteLine("Saved to " + System.IO.Path.Combine(Application.persistentDataPath, GameDataManager.SAVE_FILE_NAME));
	}

	static void AddEdgeMarker(Vector3 position, EdgeMarker.Sides side)
	{
		GameObject marker = new GameObject("EdgeMarker");
		marker.transform.position = position;
		BoxCollider box = marker.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = new Vector3(0.2f, 2, 2);
		marker.AddComponent<EdgeMarker>().side = side;
	}
}
