using System.Collections;
using System.Collections.Generic;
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
	// The only test that starts a GameDataManagerWrapper: GameDataManager initializes once a process.
	[Fact]
	public void RecordsGoFromTheWrapperToTheFileAndBack()
	{
		LoadListener listener = new GameObject("Listener").AddComponent<LoadListener>();
		new GameObject("Records").AddComponent<GameDataManagerWrapper>().Handler = "Listener.LoadListener.Loaded";
		GameObject level = new GameObject("00_LevelAttributes");
		OscuraLevelAttributes attributes = level.AddComponent<OscuraLevelAttributes>();
		attributes.NumShards = 4;
		attributes.NumCogs = 1;
		Frames(1);
		Assert.Equal(1, listener.calls);

		GameObject records = GameObject.Find("GameObjectManager");
		GameDataManager data = GameDataManager.Instance;
		int slowed = (int)data.GetPlayerDataProperty("SlowTimeCount");
		records.SendMessage("OnLevelBegun", new ArrayList { 901 });
		records.SendMessage("OnPlayerDeath", new ArrayList { "spikes" });
		records.SendMessage("OnPlayerDeath", new ArrayList { "spikes" });
		records.SendMessage("OnCogCollected", new ArrayList { "c1" });
		records.SendMessage("OnCogCollected", new ArrayList { "c1" });
		records.SendMessage("OnSecretAreaFound", new ArrayList { "s1" });
		PlayerVO saved = null;
		IO.LoadPlayerModel(GameDataManager.SAVE_FILE_NAME, o => saved = (PlayerVO)o);
		Assert.Contains(saved.SecretAreas, a => a.LevelID == 901 && a.Id == "s1");
		for(int i = 0; i < 4; i++)
			records.SendMessage("OnShardCollected", new ArrayList { 1 });
		records.SendMessage("OnSlowedTime", new ArrayList());
		records.SendMessage("OnEnemyDeath", new ArrayList { "fall", EntityTypes.ROLLING_EYE });
		Frames(60);
		records.SendMessage("OnLevelCompleted", new ArrayList { level });

		ScoreAttributesVO run = data.CurrentScoreAttributes;
		Assert.Equal(2, run.CogsCollected.Count);
		Assert.Single(data.CurrentLevelPerformance.CogsFound);
		Assert.Equal(4 * 10 + 2 * 100 - 2 * 50, run.Score);
		Assert.Equal(4, run.Rating);
		Assert.Equal(1f, run.TimeTaken, 1);
		data.SaveCurrentLevelData();
		Assert.Same(run, data.CurrentLevelPerformance.HighScoreAttributes);

		records.SendMessage("OnLevelBegun", new ArrayList { 901 });
		for(int i = 0; i < 3; i++)
			records.SendMessage("OnPlayerDeath", new ArrayList { "lava" });
		Frames(30);
		records.SendMessage("OnLevelCompleted", new ArrayList { level });
		Assert.Equal(0, data.CurrentScoreAttributes.Score);
		Assert.Equal(0, data.CurrentScoreAttributes.Rating);
		data.SaveCurrentLevelData();
		Assert.Same(run, data.CurrentLevelPerformance.HighScoreAttributes);

		records.SendMessage("OnLevelBegun", new ArrayList { 901 });
		for(int i = 0; i < 3; i++)
			records.SendMessage("OnCogCollected", new ArrayList { "c1" });
		records.SendMessage("OnLevelCompleted", new ArrayList { level });
		data.SaveCurrentLevelData();
		Assert.Same(data.CurrentScoreAttributes, data.CurrentLevelPerformance.HighScoreAttributes);

		data.LoadPlayerDataObject();
		LevelPerformanceVO performance = data.GetLevelPerformances().Find(p => p.LevelId == 901);
		Assert.Equal(300, performance.HighScoreAttributes.Score);
		Assert.Equal(3, performance.RecordNumDeaths);
		Assert.Equal(4, performance.RecordShardsCollected);
		Assert.Equal(0f, performance.RecordTimeTaken, 1);
		Assert.Single(performance.CogsFound);
		Assert.Single(performance.SecretAreasFound);
		Assert.Single(((List<LevelVO>)data.GetPlayerDataProperty("LevelsCompleted")).FindAll(l => l.Id == 901));
		Assert.Equal(slowed + 1, (int)data.GetPlayerDataProperty("SlowTimeCount"));
		Assert.Equal(5, ((List<DeathVO>)data.GetPlayerDataProperty("Deaths")).FindAll(d => d.LevelId == 901).Count);
		Assert.Contains((List<DeathVO>)data.GetPlayerDataProperty("EnemyDeaths"), d => d.Cause == "fall" && d.EntityType == EntityTypes.ROLLING_EYE);
		Assert.Null(data.GetPlayerDataProperty("NoSuchProperty"));
	}

	[Fact]
	public void ScoreNeverDropsBelowZeroAndStarsCountQuarters()
	{
		OscuraLevelAttributes level = new GameObject("00_LevelAttributes").AddComponent<OscuraLevelAttributes>();
		level.NumShards = 10;
		level.NumCogs = 1;
		ScoreAttributesVO run = new ScoreAttributesVO { ShardsCollected = 1, NumDeaths = 3 };
		Assert.Equal(0, ScoreCalculator.GetScore(new LevelVO(1, ""), run));
		run.NumDeaths = 0;
		run.ShardsCollected = 10;
		run.CogsCollected.Add(new CogVO(1, "c"));
		Assert.Equal(200, ScoreCalculator.GetScore(new LevelVO(1, ""), run));
		Assert.Equal(4, ScoreCalculator.GetStarRating(200, level));
		Assert.Equal(3, ScoreCalculator.GetStarRating(150, level));
		Assert.Equal(2, ScoreCalculator.GetStarRating(149, level));
		Assert.Equal(0, ScoreCalculator.GetStarRating(49, level));
		level.NumShards = level.NumCogs = 0;
		Assert.Equal(4, ScoreCalculator.GetStarRating(0, level));
	}
}
