/*
 * Drives the end-of-level results panel. Start finds the labels, stars and stamps by name, hides
 * them and parks the panel off screen. OnEnterScreenRequested reads the run's score data from
 * GameDataManager, slides the panel on screen, shows the star rating and one record stamp, saves
 * the level data and then reads back the stored high score and best time. When the slide finishes,
 * OnEnterScreen tallies the score and staggers four punch animations whose start callbacks copy
 * time, deaths, shards and cogs into the public fields that the int getters expose. The three
 * button handlers fade the camera out and then reload this level, load the next one or open level
 * select.
 */
using System;
using System.Collections;
using ProtoTest;
using UnityEngine;

public class ScoreBoard : MonoBehaviour
{
	public float EnterScreenDelay = 0.5f;

    /// <summary>
    /// Three seconds: the length of the score tally and the span over which the four stat punches
    /// are staggered.
    /// </summary>
    private float animationLength = 1.5f*2;

	public float Score;
	public float LTime;
	/// <summary>
	/// Stored as whole seconds, rounded from the saved best time.
	/// </summary>
	public int   BTime;  // Best Time
	public float Deaths;
	public float Shards;
	public int   ShardsTotal;
	public float Cogs;
	public int   CogsTotal;
    public int   HighScore;

	public Vector3 OffScreenPosition;
	public Vector3 OnScreenPosition;

	public GameObject punchSFX;
	public GameObject scoreTallySFX;
	private bool transitioningToNextLevel;

	private GameObject time;
	private GameObject deaths;
	private GameObject shards;
	private GameObject cogs;

	/// <summary>
	/// The arrays hold the four star objects in order, so UpdateStars can index slot i.
	/// </summary>
	private GameObject star_empty_01;  private GameObject[] stars_empty = new GameObject[4];
	private GameObject star_empty_02;
	private GameObject star_empty_03;
	private GameObject star_empty_04;
	private GameObject star_full_01;   private GameObject[] stars_full = new GameObject[4];
	private GameObject star_full_02;
	private GameObject star_full_03;
	private GameObject star_full_04;

	private GameObject stamp_fastest_time;
	private GameObject stamp_high_score;
	private GameObject stamp_most_cogs;
	private GameObject stamp_most_deaths;
	private GameObject stamp_most_shards;

	private GameObject SFX;

    public GameObject pixelPerfectCamera;
    public GameObject player;
    public GameObject superDisplay;
    /// <summary>
    /// The singleton is read when the component is constructed, not in Start.
    /// </summary>
    private GameDataManager gameDataManager = GameDataManager.Instance;

	private ScoreAttributesVO scoreData;
	private OscuraLevelAttributes levelAttributes;

	// Use this for initialization
	void Start()
	{
		player = GameObject.Find ("HRO");
        superDisplay = GameObject.Find("00_SuperDisplay");
        time = GameObject.Find( "TimeLabel" );
		deaths = GameObject.Find( "DeathsLabel" );
		shards = GameObject.Find( "Shards_Label" );
		cogs = GameObject.Find( "Cogs_Label" );
		pixelPerfectCamera = GameObject.Find ("PixelPerfectCamera");

		// Hide the score board
		this.transform.localPosition = OffScreenPosition;

		SFX = GameObject.Find("SFX");

		star_empty_01 = GameObject.Find ("Star-empty-1");
		star_empty_02 = GameObject.Find ("Star-empty-2");
		star_empty_03 = GameObject.Find ("Star-empty-3");
		star_empty_04 = GameObject.Find ("Star-empty-4");
		
		star_full_01 = GameObject.Find ("Star-full-1");
		star_full_02 = GameObject.Find ("Star-full-2");
		star_full_03 = GameObject.Find ("Star-full-3");
		star_full_04 = GameObject.Find ("Star-full-4");
		
		// Every star starts hidden; UpdateStars later shows exactly one star per slot, either full
		// or empty.
		star_empty_01.SetActiveRecursively (false);
		star_empty_02.SetActiveRecursively (false);
		star_empty_03.SetActiveRecursively (false);
		star_empty_04.SetActiveRecursively (false);
		
		star_full_01.SetActiveRecursively (false);
		star_full_02.SetActiveRecursively (false);
		star_full_03.SetActiveRecursively (false);
		star_full_04.SetActiveRecursively (false);

		stars_empty [0] = star_empty_01;
		stars_empty [1] = star_empty_02;
		stars_empty [2] = star_empty_03;
		stars_empty [3] = star_empty_04;

		stars_full [0] = star_full_01;
		stars_full [1] = star_full_02;
		stars_full [2] = star_full_03;
		stars_full [3] = star_full_04;
		
		stamp_fastest_time = GameObject.Find( "Stamp-FastestTime" );
		stamp_high_score = GameObject.Find( "Stamp-HighScore" );
		stamp_most_cogs = GameObject.Find( "Stamp-MostCogs" );
		stamp_most_deaths = GameObject.Find( "Stamp-MostDeaths" );
		stamp_most_shards = GameObject.Find( "Stamp-MostShards" );
		
		stamp_fastest_time.SetActiveRecursively (false);
		stamp_high_score.SetActiveRecursively (false);
		stamp_most_cogs.SetActiveRecursively (false);
		stamp_most_deaths.SetActiveRecursively (false);
		stamp_most_shards.SetActiveRecursively (false);
	}

	// Update is called once per frame
	void Update()
	{
		
	}

	public int GetScore()
	{
		return (int)Score;
	}

	public int GetTime()
	{
		return (int)LTime;
	}

	public int GetTimeSeconds()
	{
		// Seconds part of the clock: LTime 125.7 gives 125 % 60 = 5, and GetTimeMinutes gives
		// floor(125.7 / 60) = 2, shown as 2:05.
		return ((int)LTime) % 60;
	}

	public int GetTimeMinutes()
	{
		return (int)Mathf.Floor (LTime / 60);
	}

    public int GetBestTimeSeconds()
    {
        return BTime % 60;
    }

    public int GetBestTimeMinutes()
    {
        // Dividing by 60f keeps the division in floating point before flooring, e.g. 125 / 60f =
        // 2.08, which gives 2.
        return (int)Mathf.Floor(BTime / 60f);
    }

	public int GetDeaths()
	{
		return (int)Deaths;
	}

	public int GetShards()
	{
		return (int)Shards;
	}

	public int GetShardsTotal()
	{
		return ShardsTotal;
	}

	public int GetCogs()
	{
		return (int)Cogs;
	}

	public int GetCogsTotal()
	{
		return CogsTotal;
	}

    public int GetHighScore()
    {
        return HighScore;
    }

	public void OnReplayPressed()
	{
		if( SFX != null ){
			SFX.SendMessage ("pickupsound");
		}
		// Fades the camera to fully opaque over one second, then iTween calls Replay on this
		// object.
		Hashtable hashFade = new Hashtable();
		hashFade.Add("amount", 1f);
		hashFade.Add( "time", 1.0f );
		hashFade.Add( "oncomplete", "Replay" );
		hashFade.Add( "oncompletetarget", this.gameObject ); 
		iTween.CameraFadeTo( hashFade );
		
		if (pixelPerfectCamera) {
			// The pixel-perfect camera is switched off at once, while the fade is still running.
			pixelPerfectCamera.camera.active = false;
		}
	}

	public void OnNextLevelPressed()
	{
		// transitioningToNextLevel only suppresses the click sound on repeat presses; the fade is
		// started again on every press.
		if (SFX != null && !transitioningToNextLevel) {
			SFX.SendMessage ("pickupsound");
		}
		transitioningToNextLevel = true;
		Hashtable hashFade = new Hashtable();
		hashFade.Add("amount", 1f);
		hashFade.Add( "time", 1.0f );
		hashFade.Add( "oncomplete", "GoToNextLevel" );
		hashFade.Add( "oncompletetarget", this.gameObject ); 
		iTween.CameraFadeTo( hashFade );
		
		if (pixelPerfectCamera) {
			pixelPerfectCamera.camera.active = false;
		}
	}

	public void OnLevelSelectPressed()
	{
		if( SFX != null ){
			SFX.SendMessage ("pickupsound");
		}
		Hashtable hashFade = new Hashtable();
		hashFade.Add("amount", 1f);
		hashFade.Add( "time", 1.0f );
		hashFade.Add( "oncomplete", "GoToLevelSelect" );
		hashFade.Add( "oncompletetarget", this.gameObject ); 
		iTween.CameraFadeTo( hashFade );
		
		if (pixelPerfectCamera) {
			pixelPerfectCamera.camera.active = false;
		}
	}

	public void GoToLevelSelect()
	{
		Application.LoadLevel ("00_levelSelect");
	}

	public void GoToNextLevel()
	{
		// Loads the scene at the next build index after the current one.
		Application.LoadLevel (Application.loadedLevel + 1);
	}

	public void Replay()
	{
		Application.LoadLevel( Application.loadedLevel );
	}

	public void OnEnterScreenRequested()
	{
		player.SendMessage("HideControls", SendMessageOptions.DontRequireReceiver );
        if (superDisplay) superDisplay.SetActiveRecursively(false);
		scoreData = GameDataManager.Instance.CurrentScoreAttributes;
		if (player) {
            player.SendMessage("ExitSuper", SendMessageOptions.DontRequireReceiver);
		}
		// Everything that shows results depends on the score data; without it the panel stays off
		// screen, though the menu button below is still hidden.
		if( scoreData != null ){
			Hashtable hashEnterScreen = new Hashtable();
			hashEnterScreen.Add("position", OnScreenPosition);
			// Ignoring the time scale lets the panel move even while game time is paused.
			hashEnterScreen.Add( "delay", EnterScreenDelay );
			hashEnterScreen.Add( "isLocal", true );
			hashEnterScreen.Add( "ignoretimescale", true );
			hashEnterScreen.Add("easetype", "easeInOutSine");
			// When the move finishes, iTween calls OnEnterScreen on this object.
			hashEnterScreen.Add ("oncomplete", "OnEnterScreen");
			iTween.MoveTo( this.gameObject, hashEnterScreen );

			levelAttributes = GameObject.Find("00_LevelAttributes").GetComponent<OscuraLevelAttributes>();
			ShardsTotal = levelAttributes.NumShards;
			CogsTotal = levelAttributes.NumCogs;

			// Stars and stamps are set before SaveCurrentLevelData, so the stamps compare this run
			// against the records as they stood before it was saved.
			UpdateStars();
			UpdateStamps(scoreData);
			gameDataManager.SaveCurrentLevelData();

            // This has to go after SaveCurrentLevelData, because of how I wrote
            // Save so it effects the current level performance
            HighScore = gameDataManager.currentLevelPerformance.HighScoreAttributes.Score;
            BTime = (int)Mathf.Round(gameDataManager.currentLevelPerformance.HighScoreAttributes.TimeTaken);
		}

		// Find and hide menu button
		GameObject menuButton = GameObject.Find( "MenuButton" );
		if( menuButton != null ){
			menuButton.SetActiveRecursively (false);
		}
	}

	public void OnEnterScreen(){
		if( scoreData != null ){
			float delay = 0f;
			// With a 3-second tally, delayInc is 0.75, so time, deaths, shards and cogs punch at
			// 0, 0.75, 1.5 and 2.25 seconds.
			float delayInc = animationLength / 4;
			// Counts the score up from 0 to the run's score over the full tally, calling SetScore
			// on each update and starting and stopping the tally sound.
			ValueTo ("score", "StartScoreTallySFX", "CompleteScoreTallySFX", "SetScore", 0, scoreData.Score, animationLength, 0);
			PunchScale ("time", time, "SetLTime", 10, 10, 10, 1,  delay); delay+= delayInc;
			PunchScale ("deaths", deaths, "SetDeaths", 10, 10, 10, 1,  delay); delay+= delayInc;
			PunchScale ("shards", shards, "SetShards", 10, 10, 10, 1,  delay); delay+= delayInc;
			PunchScale ("cogs", cogs, "SetCogs", 10, 10, 10, 1,  delay);
		}
	}

	public void StartScoreTallySFX(){
		if( scoreTallySFX != null ){
			scoreTallySFX.audio.Play();
		}
	}

	public void CompleteScoreTallySFX(){
		if( scoreTallySFX != null ){
			scoreTallySFX.audio.Stop ();
		}
	}

	public void SetScore( float val ){
		Score = val;
	}

	public void SetLTime(){
		// Rounded to whole seconds, so the clock getters show whole values.
		LTime = (int)Mathf.Round(scoreData.TimeTaken);
		PlayPunchSFX();
	}

	public void SetDeaths(){
		Deaths = scoreData.NumDeaths;
		PlayPunchSFX();
	}

	public void SetShards(){
		Shards = scoreData.ShardsCollected;
		PlayPunchSFX();
	}

	public void SetCogs(){
		Cogs = scoreData.CogsCollected.Count;
		PlayPunchSFX();
	}

	private void PlayPunchSFX()
	{
		if( punchSFX != null ){
			// A random pitch between 0.7 and 1.3 keeps repeated punches from sounding identical.
			punchSFX.audio.pitch = UnityEngine.Random.Range( 0.7f, 1.3f );
			punchSFX.audio.Play ();
		}
	}

	private void ValueTo( string name, string onStart, string onComplete, string onUpdate, float valFrom, float valTo, float time, float delay ){
		Hashtable hash = new Hashtable();
		hash.Add("name", name);
		hash.Add("time", time);
		hash.Add("to", valTo);
		hash.Add("from", valFrom);
		hash.Add("onstart", onStart);
		hash.Add ("oncomplete", onComplete );
		hash.Add ("onupdate", onUpdate );
		hash.Add("easetype", "easeInOutSine");
		hash.Add("delay", delay);
		iTween.ValueTo( this.gameObject, hash );
	}

	/// <summary>
	/// Runs two tweens with the same name, time and delay: a visible punch on the label, and a
	/// zero-size punch on this object whose onstart calls the named setter, so each value appears
	/// just as its label starts to punch.
	/// </summary>
	private void PunchScale( string name, GameObject target, string onStart, float x, float y, float z, float time, float delay ){
		Hashtable hash = new Hashtable();
		hash.Add("name", name);
		hash.Add( "time", time );
		hash.Add( "x", x );
		hash.Add( "y", y );
		hash.Add( "z", z );
		hash.Add( "delay", delay );
		iTween.PunchScale( target, hash );	
		
		Hashtable hash2 = new Hashtable();
		hash2.Add("name", name);
		hash2.Add( "time", time );
		hash2.Add( "x", 0 );
		hash2.Add( "y", 0 );
		hash2.Add( "z", 0 );
		hash2.Add ("onstart", onStart );
		hash2.Add( "delay", delay );
		iTween.PunchScale( this.gameObject, hash2 );	
	}

	private void UpdateStars ()
	{
		// Slots below the rating show full stars and the rest show empty ones: rating 2 gives
		// full, full, empty, empty; 4 or more gives all full; 0 or less gives all empty.
		int stars = gameDataManager.currentScoreAttributes.Rating;

		for (int i = 0; i < stars_full.Length; i++) {
			if (i < stars) {
				stars_full[i].SetActiveRecursively (true);
			} else {
				stars_empty[i].SetActiveRecursively (true);
			}
		}
	}

	private void UpdateStamps (ScoreAttributesVO scoreData)
	{
		LevelPerformanceVO levelPerformance = gameDataManager.currentLevelPerformance;

		// At most one stamp is shown, chosen in this priority: high score (or no earlier record),
		// cogs beyond those found before the run, shards, deaths, then time.
		if (levelPerformance.HighScoreAttributes == null || scoreData.Score > levelPerformance.HighScoreAttributes.Score) {
			stamp_high_score.SetActiveRecursively (true);
		} else if (scoreData.CogsCollected.Count > gameDataManager.cogsFoundBeforeRun) {
			stamp_most_cogs.SetActiveRecursively (true);
		} else if (scoreData.ShardsCollected > levelPerformance.RecordShardsCollected) {
			stamp_most_shards.SetActiveRecursively (true);
		} else if (scoreData.NumDeaths > levelPerformance.RecordNumDeaths) {
			stamp_most_deaths.SetActiveRecursively (true);
		} else if (scoreData.TimeTaken < levelPerformance.RecordTimeTaken) {
			stamp_fastest_time.SetActiveRecursively (true);
		}
	}
}
