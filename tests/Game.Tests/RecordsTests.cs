/*
 * Runs the GameDataManager records end to end. A GameDataManagerWrapper is created with a handler
 * string, the records object is found by name, and messages carrying ArrayList parameters report
 * level starts, deaths, finds and completion. The constructor clears the manager's private
 * isInitialized flag so each test loads the save file again. It also puts a level attributes
 * object with 4 shards and 1 cog in the scene. The tests then reload the manager or read the file
 * directly to check what was kept.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using ProtoTest;
using UnityEngine;
using Xunit;

public class LoadListener : MonoBehaviour
{
	public int calls;
	public void Loaded() { calls++; }
}

public class RecordsTests : SceneTest
{
	GameDataManager data = GameDataManager.Instance;
	GameObject level = new GameObject("00_LevelAttributes");
	GameObject records;

	// Each test starts the game afresh: the manager loads the save file again.
	public RecordsTests()
	{
		typeof(GameDataManager).GetField("isInitialized", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(data, false);
		OscuraLevelAttributes attributes = level.AddComponent<OscuraLevelAttributes>();
		attributes.NumShards = 4;
		attributes.NumCogs = 1;
	}

	void StartRecords(string handler)
	{
		// The handler string lists an object, a component and a method; the first test expects
		// Loaded to be called once after the first frame.
		new GameObject("Records").AddComponent<GameDataManagerWrapper>().Handler = handler;
		Frames(1);
		records = GameObject.Find("GameObjectManager");
	}

	/// <summary>
	/// Each message receives all of its parameters packed into one ArrayList.
	/// </summary>
	void Send(string message, params object[] parameters) { records.SendMessage(message, new ArrayList(parameters)); }

	[Fact]
	public void RecordsGoFromTheWrapperToTheFileAndBack()
	{
		LoadListener listener = new GameObject("Listener").AddComponent<LoadListener>();
		StartRecords("Listener.LoadListener.Loaded");
		Assert.Equal(1, listener.calls);

		Send("OnLevelBegun", 901);
		Send("OnPlayerDeath", "spikes");
		Send("OnCogCollected", "c1");
		Send("OnShardCollected", 1);
		Send("OnEnemyDeath", "fall", EntityTypes.ROLLING_EYE);
		// 60 frames pass before completion, and the time taken is expected to be recorded as about
		// one second.
		Frames(60);
		Send("OnLevelCompleted", level);
		// The score of 60 and rating of 1 are expected to survive a save and reload as this
		// level's high score.
		Assert.Equal(10 + 100 - 50, data.CurrentScoreAttributes.Score);
		Assert.Equal(1, data.CurrentScoreAttributes.Rating);
		data.SaveCurrentLevelData();

		data.LoadPlayerDataObject();
		LevelPerformanceVO performance = data.GetLevelPerformances().Find(p => p.LevelId == 901);
		Assert.Equal(60, performance.HighScoreAttributes.Score);
		Assert.Equal(1f, performance.RecordTimeTaken, 1);
		Assert.Contains((List<DeathVO>)data.GetPlayerDataProperty("EnemyDeaths"), d => d.Cause == "fall" && d.EntityType == EntityTypes.ROLLING_EYE);
	}

	[Fact]
	public void RecordsKeepTheBestRunAndEachFindOnce()
	{
		StartRecords("");
		int slowed = (int)data.GetPlayerDataProperty("SlowTimeCount");
		Send("OnLevelBegun", 902);
		// Duplicate cog and secret finds count once, both in the level performance and in the save
		// file, which completion has already written before SaveCurrentLevelData.
		Send("OnCogCollected", "c1");
		Send("OnCogCollected", "c1");
		Send("OnSecretAreaFound", "s1");
		Send("OnSecretAreaFound", "s1");
		records.SendMessage("OnSlowedTime");
		Send("OnLevelCompleted", level);
		ScoreAttributesVO best = data.CurrentScoreAttributes;
		Assert.Equal(200, best.Score);
		Assert.Single(data.CurrentLevelPerformance.CogsFound);
		Assert.Single(data.CurrentLevelPerformance.SecretAreasFound);
		PlayerVO saved = null;
		IO.LoadPlayerModel(GameDataManager.SAVE_FILE_NAME, o => saved = (PlayerVO)o);
		Assert.Single(saved.SecretAreas, a => a.LevelID == 902);
		Assert.Equal(slowed + 1, (int)data.GetPlayerDataProperty("SlowTimeCount"));
		data.SaveCurrentLevelData();

		// A worse run scoring 0 must leave the earlier high score object in place, while a later
		// run that collects the cog is expected to replace it.
		Send("OnLevelBegun", 902);
		for(int i = 0; i < 3; i++)
			Send("OnPlayerDeath", "lava");
		Send("OnLevelCompleted", level);
		Assert.Equal(new[] { 0, 0 }, new[] { data.CurrentScoreAttributes.Score, data.CurrentScoreAttributes.Rating });
		data.SaveCurrentLevelData();
		Assert.Same(best, data.CurrentLevelPerformance.HighScoreAttributes);

		Send("OnLevelBegun", 902);
		for(int i = 0; i < 3; i++)
			Send("OnCogCollected", "c1");
		Send("OnLevelCompleted", level);
		data.SaveCurrentLevelData();
		Assert.Same(data.CurrentScoreAttributes, data.CurrentLevelPerformance.HighScoreAttributes);
		// An unknown property name is expected to return null.
		Assert.Null(data.GetPlayerDataProperty("NoSuchProperty"));
	}
}
