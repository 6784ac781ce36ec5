/*
 * Tests for the level-end score board and the charge meter. BoardTests loads level 1 of three,
 * builds the named objects the board looks up, drives GameDataManager through a run, and checks
 * the board's stars, stamps, slide-in, count-up and buttons. MeterTests builds a meter with a
 * circle child and checks its drain, refill, pausing, colour swaps and its CanSuper message to the
 * hero.
 */
using ProtoTest;
using UnityEngine;
using Xunit;

public class BoardTests : SceneTest
{
	ScoreBoard board;
	GameObject pixelCamera;

	public BoardTests()
	{
		// Level 1 is loaded so that next-level leads to 2 and level select to 0.
		Host.levels.AddRange(new[] { "00_levelSelect", "level1", "level2" });
		Application.LoadLevel(1);
		Frames(1);
		board = BuildScene();
	}

	// The objects ScoreBoard.Start looks up, and the board.
	ScoreBoard BuildScene()
	{
		new GameObject("HRO");
		foreach(string name in new[] { "TimeLabel", "DeathsLabel", "Shards_Label", "Cogs_Label", "MenuButton",
			"Star-empty-1", "Star-empty-2", "Star-empty-3", "Star-empty-4", "Star-full-1", "Star-full-2", "Star-full-3", "Star-full-4",
			"Stamp-FastestTime", "Stamp-HighScore", "Stamp-MostCogs", "Stamp-MostDeaths", "Stamp-MostShards" })
			new GameObject(name);
		pixelCamera = new GameObject("PixelPerfectCamera");
		pixelCamera.AddComponent<Camera>();
		OscuraLevelAttributes level = new GameObject("00_LevelAttributes").AddComponent<OscuraLevelAttributes>();
		level.NumShards = 4;
		level.NumCogs = 1;
		// The board is created inactive so both positions are in place before it starts when it is
		// switched on.
		ScoreBoard scoreBoard = Inactive("Board", Vector3.zero).AddComponent<ScoreBoard>();
		scoreBoard.OffScreenPosition = new Vector3(0, -500, 0);
		scoreBoard.OnScreenPosition = new Vector3(10, 20, 0);
		scoreBoard.gameObject.active = true;
		Frames(1);
		return scoreBoard;
	}

	/// <summary>
	/// GameObject.Find returns only active objects, so this tells whether the board switched the
	/// named object on.
	/// </summary>
	static bool Shown(string name) { return GameObject.Find(name) != null; }

	[Fact]
	public void EnteringShowsStarsStampAndTalliesTheRun()
	{
		GameDataManager data = GameDataManager.Instance;
		data.OnLevelBegun(950);
		data.OnShardCollected(1);
		data.OnShardCollected(1);
		data.OnCogCollected("c");
		data.OnPlayerDeath("spikes");
		Frames(170);
		data.OnLevelCompleted(GameObject.Find("00_LevelAttributes"));
		// Completing the level alone does not move the board; it stays off-screen until it is
		// asked to enter.
		Assert.Equal(new Vector3(0, -500, 0), board.transform.localPosition);

		board.OnEnterScreenRequested();
		// With 2 of the level's 4 shards, the test expects two full stars and two empty ones.
		Assert.Equal(new[] { true, true, false, false }, new[] { Shown("Star-full-1"), Shown("Star-full-2"), Shown("Star-full-3"), Shown("Star-full-4") });
		Assert.Equal(new[] { false, false, true, true }, new[] { Shown("Star-empty-1"), Shown("Star-empty-2"), Shown("Star-empty-3"), Shown("Star-empty-4") });
		Assert.True(Shown("Stamp-HighScore"));
		Assert.False(Shown("Stamp-MostCogs") || Shown("Stamp-MostShards") || Shown("Stamp-MostDeaths") || Shown("Stamp-FastestTime"));
		Assert.False(Shown("MenuButton"));
		Assert.Equal(70, board.GetHighScore());
		// The run's attributes become the level's high-score record, which is why only the
		// HighScore stamp shows.
		Assert.Same(data.CurrentScoreAttributes, data.CurrentLevelPerformance.HighScoreAttributes);

		// The board waits before sliding: it is still at -500 after 30 frames and at its on-screen
		// spot by frame 95.
		Frames(30);
		Assert.Equal(-500f, board.transform.localPosition.y, 1);
		Frames(65);
		Assert.Equal(new Vector3(10, 20, 0), board.transform.localPosition);
		Frames(20);
		// Partway through the count-up the score lies between 0 and 70 while time already reads 3
		// and deaths still reads 0, so the tallies fill in turn.
		Assert.InRange(board.Score, 0.01f, 69.9f);
		Assert.Equal(3, board.GetTime());
		Assert.Equal(0, board.GetDeaths());
		Frames(200);
		Assert.Equal(70, board.GetScore());
		Assert.Equal(1, board.GetDeaths());
		Assert.Equal(2, board.GetShards());
		Assert.Equal(1, board.GetCogs());
	}

	[Fact]
	public void MoreCogsThanTheLevelHadFoundIsStamped()
	{
		GameDataManager data = GameDataManager.Instance;
		data.OnLevelBegun(21);
		data.OnCogCollected("a");
		data.OnShardCollected(1);
		data.OnLevelCompleted(GameObject.Find("00_LevelAttributes"));
		data.SaveCurrentLevelData();

		// The first saved run had 1 cog and 1 shard; this run has 2 cogs, no shard and 3 deaths
		// against a level of 1 cog, and the test expects only MostCogs.
		data.OnLevelBegun(21);
		data.OnCogCollected("a");
		data.OnCogCollected("b");
		for(int i = 0; i < 3; i++)
			data.OnPlayerDeath("spikes");
		data.OnLevelCompleted(GameObject.Find("00_LevelAttributes"));
		board.OnEnterScreenRequested();
		Assert.True(Shown("Stamp-MostCogs"));
		Assert.False(Shown("Stamp-HighScore") || Shown("Stamp-MostDeaths"));
	}

	[Fact]
	public void WithNoScoreDataTheBoardStaysOffScreen()
	{
		// With no score attributes, the board neither moves nor shows any star, stamp or menu
		// button.
		GameDataManager.Instance.currentScoreAttributes = null;
		board.OnEnterScreenRequested();
		Frames(120);
		Assert.Equal(new Vector3(0, -500, 0), board.transform.localPosition);
		Assert.False(Shown("Star-empty-1") || Shown("Star-full-1") || Shown("Stamp-HighScore"));
		Assert.False(Shown("MenuButton"));
	}

	[Fact]
	public void EachButtonFadesAndThenLoadsItsLevel()
	{
		board.OnNextLevelPressed();
		// The pixel camera goes off at once; the level is still 1 after 30 frames and is 2 after
		// 65.
		Assert.False(pixelCamera.active);
		Frames(30);
		Assert.Equal(1, Application.loadedLevel);
		Frames(35);
		Assert.Equal(2, Application.loadedLevel);
		// The board is destroyed with the old scene, and the engine's overloaded == reports it as
		// null.
		Assert.True(board == null);

		// The scene is rebuilt inside level 2; replay must reload level 2 itself.
		ScoreBoard replay = BuildScene();
		replay.OnReplayPressed();
		Frames(65);
		Assert.Equal(2, Application.loadedLevel);
		Assert.True(replay == null);

		ScoreBoard select = BuildScene();
		select.OnLevelSelectPressed();
		Frames(65);
		Assert.Equal("00_levelSelect", Application.loadedLevelName);
		Assert.Equal(0, Application.loadedLevel);
	}
}

public class SuperListener : MonoBehaviour
{
	public int calls;
	/// <summary>
	/// Counts every CanSuper message the meter sends to the hero; the argument is ignored.
	/// </summary>
	void CanSuper(bool __can) { calls++; }
}

public class MeterTests : SceneTest
{
	ChargeTimer meter;
	BuildCircleMesh circle;
	SuperListener hero;
	MeshRenderer activated, own;

	/// <summary>
	/// The renderers get green and blue first so the test can see which one the meter turns clear;
	/// the meter stays inactive until its circle and times are set.
	/// </summary>
	public MeterTests()
	{
		hero = new GameObject("HRO").AddComponent<SuperListener>();
		GameObject effect = new GameObject("shardCounterActivated");
		activated = effect.AddComponent<MeshRenderer>();
		activated.material.color = Color.green;
		GameObject meterObject = Inactive("Meter", Vector3.zero);
		GameObject circleObject = new GameObject("Circle");
		circleObject.transform.parent = meterObject.transform;
		circle = circleObject.AddComponent<BuildCircleMesh>();
		own = circleObject.AddComponent<MeshRenderer>();
		own.material.color = Color.blue;
		meter = meterObject.AddComponent<ChargeTimer>();
		meter.circle = circle;
		meter.consumeTime = 2f;
		meter.rechargeTime = 2f;
		meterObject.active = true;
		Frames(1);
	}

	void AssertCircleAt(float degrees)
	{
		// The last rim vertex sits on the unit circle at endAngle, and there are three indices per
		// started 10-degree slice, for example 180 degrees gives 18 triangles and 54 indices.
		Assert.Equal(degrees, circle.endAngle, 0);
		Vector3[] rim = circle.GetComponent<MeshFilter>().sharedMesh.vertices;
		Vector3 last = rim[rim.Length - 1];
		Assert.Equal(Mathf.Cos(degrees * Mathf.Deg2Rad), last.x, 3);
		Assert.Equal(Mathf.Sin(degrees * Mathf.Deg2Rad), last.y, 3);
		Assert.Equal(Mathf.CeilToInt(circle.endAngle / 10f) * 3, circle.GetComponent<MeshFilter>().sharedMesh.triangles.Length);
	}

	[Fact]
	public void DrainsThenRefillsInRealSecondsAndSignalsTheSuper()
	{
		// A full meter has already signalled the hero, shows the green effect and hides its own
		// blue circle.
		Assert.True(hero.calls > 0);
		Assert.Equal(Color.green, activated.material.color);
		Assert.Equal(Color.clear, own.material.color);

		meter.SetState("consuming");
		Assert.Equal(Color.clear, activated.material.color);
		Assert.Equal(Color.blue, own.material.color);
		// With consumeTime 2, sixty frames drain half the circle, leaving 180 degrees.
		Frames(60);
		AssertCircleAt(180);
		Frames(60);
		Assert.Equal(0f, circle.endAngle);

		hero.calls = 0;
		Time.timeScale = 0.5f;
		meter.SetState("recharging");
		// At half time scale, 30 frames still add 90 degrees, as at full speed, yet time scale 0
		// holds the circle still.
		Frames(30);
		AssertCircleAt(90);
		meter.Pause();
		Frames(30);
		AssertCircleAt(90);
		meter.Resume();
		Time.timeScale = 0f;
		Frames(30);
		AssertCircleAt(90);
		Time.timeScale = 0.5f;
		// Each frame adds 3 degrees, so 90 plus 89 times 3 gives 357 with no signal yet, and two
		// more frames reach 360.
		Frames(89);
		Assert.Equal(0, hero.calls);
		Assert.Equal(Color.blue, own.material.color);
		Frames(2);
		Assert.Equal(360f, circle.endAngle);
		Assert.True(hero.calls > 0);
		Assert.Equal(Color.green, activated.material.color);
		Assert.Equal(Color.clear, own.material.color);
	}

	[Fact]
	public void HideAndShowTweenTheColours()
	{
		// Paused at full, so Update leaves the colours to the tweens.
		meter.Pause();
		HideThenShow(activated, Color.green);

		meter.Resume();
		meter.SetState("consuming");
		HideThenShow(own, Color.blue);
	}

	void HideThenShow(MeshRenderer renderer, Color shown)
	{
		meter.Hide(0.5f);
		// Forty frames are allowed for each half-second tween to finish before the colour is
		// checked.
		Frames(40);
		Assert.Equal(Color.clear, renderer.material.color);
		meter.Show(0.5f);
		Frames(40);
		Assert.Equal(shown, renderer.material.color);
	}
}
