/*
 * Keeps the player's saved progress and the current run's score data in one shared
 * GameDataManager. It is fed by GameDataManagerWrapper, a MonoBehaviour that persists across scene
 * loads and whose message handlers unpack ArrayList parameters and forward them. Initialize asks
 * IO to load the save file, and OnPlayerDataObjectLoaded then installs the loaded PlayerVO, or a
 * new one, and runs the stored callback once. OnLevelBegun must come first in play: it creates the
 * run's score attributes and finds or creates the level's performance record, which the pickup,
 * death and completion handlers then update. SaveCurrentLevelData merges the run into the records
 * and writes the save file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using ProtoTest;

public sealed class GameDataManager {

	/// <summary>
	/// Created once, when the class is first used; the private constructor leaves Instance as the
	/// only way to reach it.
	/// </summary>
	private static readonly GameDataManager instance = new GameDataManager();

	public const string SAVE_FILE_NAME = "oscura_save_data.binary";

    // Player data
    private PlayerVO playerData;

    // Level-scoped data
    private LevelVO currentLevel;
    public LevelPerformanceVO currentLevelPerformance;
    public ScoreAttributesVO currentScoreAttributes;
    /// <summary>
    /// Set in OnLevelBegun to the level's stored cog count, before any cog from the new run is
    /// added.
    /// </summary>
    public int cogsFoundBeforeRun;
    /// <summary>
    /// Holds Time.time at level start. OnLevelCompleted subtracts it, so TimeTaken is measured in
    /// scaled game seconds.
    /// </summary>
    private float levelBeganTime;

    // Game state data
    private bool isInitialized;
    /// <summary>
    /// Held from Initialize until the load handler runs, then called once and cleared.
    /// </summary>
    private OnInitializedCallback initializationCallback;

    // Debug
    private bool noPlayerData;

    private GameDataManager() {
        // Do not instantiate. Use public Instance member instead.
    }

    /// <summary>
    /// The getter fills in an empty PlayerVO when none is set, so callers that arrive before
    /// loading finishes see empty data rather than null; the loaded object replaces it later.
    /// </summary>
    public static GameDataManager Instance{
        get { 
            if(instance.playerData == null) {
                instance.playerData = new PlayerVO();
            }
            return instance;
        }
    }

    public ScoreAttributesVO CurrentScoreAttributes {
        get { return this.currentScoreAttributes; }
    }

    public LevelPerformanceVO CurrentLevelPerformance {
        get { return this.currentLevelPerformance; }
    }

    /// <summary>
    /// Only the first call starts a load; later calls, and their callbacks, are ignored. The flag
    /// is set as soon as the load is requested, not when the data arrives.
    /// </summary>
    public void Initialize(OnInitializedCallback callback) {
        if(!isInitialized) {
            Debug.Log("GameDataManager: Initializing...");

            // Save callback
            initializationCallback = callback;

            // Start loading Player Data Object
            LoadPlayerDataObject();

            // done!
            isInitialized = true;
        }
    }

    public void LoadPlayerDataObject() {
        Debug.Log("GameDataManager: Loading Player Data Object...");

        // OnPlayerDataObjectLoaded is passed as the completion handler, and it is the method that
        // runs the stored initialization callback.
        IO.LoadPlayerModel(SAVE_FILE_NAME, OnPlayerDataObjectLoaded);
    }

    public void SavePlayerObject() {
        IO.SavePlayerModel(SAVE_FILE_NAME, playerData);
    }

    /// <summary>
    /// Looks up a public property of PlayerVO by name through reflection. An unknown name or
    /// missing player data gives null, and value-type properties come back boxed.
    /// </summary>
    public object GetPlayerDataProperty(string property) {
        object result = null;

        if(playerData != null) {
            Type type = playerData.GetType();
            if(type.GetProperty(property) != null) {
                result = type.GetProperty(property).GetValue(playerData, null);
            }
        }

        return result;
    }

    public List<LevelPerformanceVO> GetLevelPerformances() {
        List<LevelPerformanceVO> result = null;
        
        if(playerData != null) {
            result = playerData.LevelPerformances;
        }
        return result;
    }

    private PlayerVO InstantiatePlayerDataObject() {
        return new PlayerVO();
    }

    private int CalculateScore(LevelVO level, ScoreAttributesVO scoreAttributes) {
        return ScoreCalculator.GetScore(level, scoreAttributes);
    }

    // Event handlers

    public void OnPlayerDataObjectLoaded(object obj) {
		Debug.Log("GameDataManager: Player Data Object Loaded.");

        // Set the player data object
        playerData = obj as PlayerVO;
       
       // If there's no player data, instantiate it
		if(playerData == null) {
			Debug.Log("GameDataManager: Player Data Object did not exist. Instantiating new Player Data Object.");
            noPlayerData = true;

			// Instantiate a new PlayerDataObject
			playerData = InstantiatePlayerDataObject();
		}

        // Invoke Intiialization callback, if available
        if(initializationCallback != null) {
			Debug.Log("GameDataManager: Calling callback...");
            
            initializationCallback();
            // Cleared after the call so that a second load result does not run the callback again.
            initializationCallback = null;
        }
    }

    public void OnLevelBegun(int levelID) {
        // track time
        levelBeganTime = Time.time;

        // track level id
        currentLevel = new LevelVO(levelID, string.Empty);

        // create score attributes
        currentScoreAttributes = new ScoreAttributesVO();

        // When nothing matches, the loop leaves currentLevelPerformance on the last entry until the
        // code below replaces it.
        bool foundLevelPerformance = false;

        List<LevelPerformanceVO> levelPerformances = playerData.LevelPerformances;

        for (int i = 0, len = levelPerformances.Count; i < len; i++)
        {
            currentLevelPerformance = levelPerformances[i];

            if (currentLevelPerformance.LevelId == currentLevel.Id)
            {
                foundLevelPerformance = true;
                break;
            }
        }

        if (!foundLevelPerformance)
        {
            currentLevelPerformance = new LevelPerformanceVO(currentLevel.Id);
            playerData.LevelPerformances.Add(currentLevelPerformance);
        }
        cogsFoundBeforeRun = currentLevelPerformance.CogsFound.Count;

    }

    public void OnLevelCompleted(GameObject levelAttributesGO) {
        //calculate the level duration
        currentScoreAttributes.TimeTaken = Time.time - levelBeganTime;

        // Calculate score
        currentScoreAttributes.Score = CalculateScore(currentLevel, currentScoreAttributes);

        // levelAttributesGO must not be null. When it has no OscuraLevelAttributes component, the
        // score is still set but Rating is left unchanged.
        OscuraLevelAttributes levelAttributes = levelAttributesGO.GetComponent<OscuraLevelAttributes>();
        if(levelAttributes != null) {
            currentScoreAttributes.Rating = ScoreCalculator.GetStarRating(currentScoreAttributes.Score, levelAttributes);
        }
    }

    /// <summary>
    /// Expects OnLevelBegun, and normally OnLevelCompleted, to have run for this level, so that
    /// both current objects exist and hold this run's figures.
    /// </summary>
    public void SaveCurrentLevelData() {

        //check each time to make sure we don't overwrite high scores

        //if the current score is higher than the previously found high score, make it the new hgih score
        if(currentLevelPerformance.HighScoreAttributes == null || currentLevelPerformance.HighScoreAttributes.Score < currentScoreAttributes.Score) {
            // A higher score replaces the whole stored attributes, not just the score field. An
            // equal score keeps the earlier run.
            currentLevelPerformance.HighScoreAttributes = currentScoreAttributes;
        }
        
        //if this run resulted in the most deaths, update the record
        if (currentLevelPerformance.RecordNumDeaths < currentScoreAttributes.NumDeaths)
        {
            currentLevelPerformance.RecordNumDeaths = currentScoreAttributes.NumDeaths;
        }

        //if this run resulted in the most shards collected, update the record
        if (currentLevelPerformance.RecordShardsCollected < currentScoreAttributes.ShardsCollected)
        {
            currentLevelPerformance.RecordShardsCollected = currentScoreAttributes.ShardsCollected;
        }

        // A stored time of 0 means there is no record yet; after that, only a faster run replaces
        // it. Starting from 0, a 42.5 s run stores 42.5; a 50 s run then leaves it, and a 38 s run
        // sets 38.
        if (currentLevelPerformance.RecordTimeTaken == 0 || currentLevelPerformance.RecordTimeTaken > currentScoreAttributes.TimeTaken)
        {
            currentLevelPerformance.RecordTimeTaken = currentScoreAttributes.TimeTaken;
        }

        //keep track of each level's total completion
        List<LevelVO> completedLevels = playerData.LevelsCompleted;
        bool isNewCompletedLevel = true;
        LevelVO completedLevel;
        // The scan runs to the end without breaking; one match is enough to skip adding the level.
        for (int i = 0, len = completedLevels.Count; i < len; i++)
        {
            completedLevel = completedLevels[i];
            if (completedLevel.Id == currentLevel.Id)
            {
                isNewCompletedLevel = false;
            }
        }

        //store this level as complete, if it's not already in the list
        if (isNewCompletedLevel)
        {
            playerData.LevelsCompleted.Add(currentLevel);
        }

        //serialize all the changes into the save file
        IO.SavePlayerModel(SAVE_FILE_NAME, playerData);
    }

    /// <summary>
    /// Counts the death for this run and appends a lifetime death record. Nothing is saved until
    /// the next save call.
    /// </summary>
    public void OnPlayerDeath(string cause) {
        currentScoreAttributes.NumDeaths++;
        playerData.Deaths.Add(new DeathVO(currentLevel.Id, currentLevel.EnvironmentId, cause, EntityTypes.PLAYER));
        Debug.Log("GameDataManager: Updating death tally...");
        Debug.Log("currentScoreAttributes.NumDeaths:"+currentScoreAttributes.NumDeaths);
        Debug.Log("playerData.Deaths.Count: "+ playerData.Deaths.Count);
    }

    public void OnCogCollected(string cogId)
    {
        CogVO cog = new CogVO(currentLevel.Id, cogId);

        //add to current score attributes
        currentScoreAttributes.CogsCollected.Add(cog);

        //Prevent duplicates
        bool isNewCog = true;
        // Every pickup goes into the run's list, repeats included. The player's lifetime list and
        // the level's CogsFound take a cog only when its id and level id are not already stored.
        List<CogVO> persistentCollectedCogs = playerData.Cogs;
        {
            CogVO pCog;
            int len = persistentCollectedCogs.Count;
            for (int i = 0; i < len; i++)
            {
                pCog = persistentCollectedCogs[i];
                if (pCog.Id == cog.Id && pCog.LevelID == cog.LevelID)
                {
                    isNewCog = false;
                    break;
                }
            }
        }

        //Persist Cogs Collected, if it's not already been stored
        if (isNewCog)
        {
            persistentCollectedCogs.Add(cog);

            currentLevelPerformance.CogsFound.Add(cog);
        }

    }



    /// <summary>
    /// Uses the same duplicate rule as cogs, keyed on area id and level id, but the save file is
    /// written on every call, duplicates included.
    /// </summary>
    public void OnSecretAreaFound(string areaId){
        SecretAreaVO secretArea = new SecretAreaVO(currentLevel.Id, areaId);

        //Prevent duplicates
        bool isNewSecretArea = true;
        List<SecretAreaVO> persistentSecretsFound = playerData.SecretAreas;
        {
            SecretAreaVO pSecretArea;
            int len = persistentSecretsFound.Count;
            for (int i = 0; i < len; i++)
            {
                pSecretArea = persistentSecretsFound[i];
                if (pSecretArea.Id == secretArea.Id && pSecretArea.LevelID == secretArea.LevelID)
                {
                    isNewSecretArea = false;
                    break;
                }
            }
        }

        //Persist Secrets Found, if it's not already been stored
        if (isNewSecretArea)
        {
            persistentSecretsFound.Add(secretArea);
            currentLevelPerformance.SecretAreasFound.Add(secretArea);
        }

        IO.SavePlayerModel(SAVE_FILE_NAME, playerData);
    }


    //keep track of how many times an enemy has killed you
    public void OnEnemyDeath(string cause, string entityType) {
        // Checks for missing player or level data, so it does nothing rather than throw when no
        // level has begun.
        if (playerData != null && currentLevel != null)
        {
            playerData.EnemyDeaths.Add(new DeathVO(currentLevel.Id, currentLevel.EnvironmentId, cause, entityType));
        }
    }



    public void OnSlowedTime() {
        playerData.SlowTimeCount++;
    }

    // Just track within currentLevel, for now
    public void OnShardCollected(int type) {
        // The type argument is not used; every shard counts as one.
        currentScoreAttributes.ShardsCollected++;
    }

    /// <summary>
    /// This class is not a MonoBehaviour, so Unity does not call this itself; GameDataManagerWrapper
    /// hands its OnGUI on to it.
    /// </summary>
    public void OnGUI()
    {
        // Drawn only in development builds, at fixed pixel rows 10, 30 and 50, with each field
        // capped at 100 characters.
        if (Debug.isDebugBuild)
        {
            if (noPlayerData)
                GUI.TextField(new Rect(10, 30, 600, 20), "GameDataManager: Player Data Object did not exist. Instantiating new Player Data Object.", 100);

            if (playerData != null && currentScoreAttributes != null)
            {
                GUI.TextField(new Rect(10, 10, 600, 20), "currentScoreAttributes.NumDeaths:" + currentScoreAttributes.NumDeaths + ", playerData.Deaths.Count: " + playerData.Deaths.Count, 100);
            }
            if (playerData != null && currentLevelPerformance != null && currentLevelPerformance.SecretAreasFound != null && currentScoreAttributes != null)
            {
                GUI.TextField(new Rect(10, 50, 600, 20), " playerData.SecretAreas.Count:" + playerData.SecretAreas.Count + ", currentLevelPerformance.SecretAreasFound.Count:" + currentLevelPerformance.SecretAreasFound.Count, 100);
            }
        }
    }

}


public class GameDataManagerWrapper : MonoBehaviour {

    /// <summary>
    /// Parameterless void signature; the method named by Handler must match it for CreateDelegate
    /// to bind it.
    /// </summary>
    delegate void FunctionDelegate();
    FunctionDelegate onLoadHandler;
    GameDataManager gameDataManager;

    /// <summary>
    /// Expected as three dot-separated names: scene object, component type and method, such as
    /// "Menu.MenuScript.OnReady".
    /// </summary>
    public string Handler = string.Empty;

	void Awake () {
        // Renames its object and keeps it alive across scene loads.
        name = "GameObjectManager";
        DontDestroyOnLoad(transform.gameObject);
    }
	
	void Start () {
        // The handler is bound before Initialize, so it is already set if the load completes and
        // calls back during Initialize.
        if (Handler != String.Empty) { SetupHandler(); }

		gameDataManager = GameDataManager.Instance;
        gameDataManager.Initialize(OnGameDataInitialized);
	}

	void Update () {

	}

    void OnGUI () {
        gameDataManager.OnGUI();
    }



    public void OnGameDataInitialized() {
        if(onLoadHandler != null) {
            onLoadHandler();
        }
    }

    /// <summary>
    /// Each forwarder reads fixed positions of the ArrayList and casts them. A missing element
    /// throws ArgumentOutOfRangeException, and a wrong type throws InvalidCastException.
    /// </summary>
    public void OnLevelBegun(ArrayList parameters) {
        gameDataManager.OnLevelBegun((int)parameters[0]);
    }

    public void OnLevelCompleted(ArrayList parameters) {
        gameDataManager.OnLevelCompleted((GameObject) parameters[0]);
    }

    public void OnPlayerDeath(ArrayList parameters) {
        Debug.Log("PLAYER ON DEATH RECIEVED BY WRAPPER");
        gameDataManager.OnPlayerDeath((string)parameters[0]);
    }

    public void OnCogCollected(ArrayList parameters) {
        gameDataManager.OnCogCollected((string)parameters[0]);
    }

    public void OnSecretAreaFound(ArrayList parameters) {
        gameDataManager.OnSecretAreaFound((string)parameters[0]);
    }

    public void OnSlowedTime() {
        gameDataManager.OnSlowedTime();
    }

    public void OnShardCollected(ArrayList parameters) {
        gameDataManager.OnShardCollected((int)parameters[0]);
    }

    //keep track of how many times the player dies to a certain enemy
    public void OnEnemyDeath(ArrayList parameters) {
        // Element 0 is the cause and element 1 the entity type; both are strings.
        gameDataManager.OnEnemyDeath((string)parameters[0], (string)parameters[1]);
    }




    /// <summary>
    /// A malformed name, a missing object, a missing component or an unknown member makes this
    /// return quietly and leaves no handler, so OnGameDataInitialized does nothing.
    /// </summary>
    void SetupHandler () {
        char[] splitChar = { '.' };
        // Empty pieces are dropped, so "A..B.C" still splits into three names, while any count
        // other than three is rejected.
        string[] parts = Handler.Split(splitChar, StringSplitOptions.RemoveEmptyEntries);

        string gameObjectName;
        string scriptName;
        string functionName;
        if(parts.Length == 3) {
            gameObjectName = parts[0].Trim();
            scriptName = parts[1].Trim();
            functionName = parts[2].Trim();
        } else {
            return;
        }

        GameObject gO = GameObject.Find(gameObjectName);
        if(gO == null) {
            return;
        }

        Component script = gO.GetComponent(scriptName);
        if(script == null) {
            return;
        }

        System.Reflection.MemberInfo[] members = script.GetType().GetMember(functionName);
        if (members.Length == 0) {
            return;
        }

        foreach(System.Reflection.MemberInfo member in members) {
            if(member.MemberType == System.Reflection.MemberTypes.Method) {
                // The empty type array selects the parameterless overload. If there is none, the
                // lookup gives null and CreateDelegate throws, as it also does for a method that
                // does not return void. Each Method member repeats the same lookup and assignment.
                System.Reflection.MethodInfo method = script.GetType().GetMethod(functionName, new Type[] {});
                onLoadHandler = (FunctionDelegate)Delegate.CreateDelegate(typeof(FunctionDelegate), script, method);
            }
        }
    }
}
