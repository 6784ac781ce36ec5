using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from an empty scene; the saves go to a folder of this run.</summary>
public abstract class SceneTest
{
	public static readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);

	protected SceneTest()
	{
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", DataPath);
		Environment.SetEnvironmentVariable("EXTERNAL_STORAGE", Path.Combine(DataPath, "sdcard"));
		Host.Reset();
		Screen.width = 1024;
		Screen.height = 768;
		Application.platform = RuntimePlatform.LinuxPlayer;
	}

	/// <summary>An object whose components get their fields before Awake, as from a scene.</summary>
	protected static GameObject Inactive(string name, Vector3 position)
	{
		GameObject go = new GameObject(name);
		go.active = false;
		go.transform.position = position;
		return go;
	}

	/// <summary>The player, tagged as in the game's scenes, with its spawn point.</summary>
	protected static Controller2D Hero(Vector3 spawnPosition)
	{
		GameObject spawn = new GameObject("Spawn");
		spawn.transform.position = spawnPosition;
		GameObject hero = Inactive("HRO", Vector3.zero);
		hero.tag = "Player";
		Controller2D controller = hero.AddComponent<Controller2D>();
		controller.spawnPoint = spawn.transform;
		hero.active = true;
		return controller;
	}

	protected static BoxCollider Box(string name, Vector3 center, Vector3 size, bool trigger = false)
	{
		GameObject go = new GameObject(name);
		go.transform.position = center;
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = size;
		box.isTrigger = trigger;
		return box;
	}

	protected static void Frames(int count)
	{
		for(int i = 0; i < count; i++)
			Host.Step();
	}
}
