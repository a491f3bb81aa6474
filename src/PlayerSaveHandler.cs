using System.Collections.Generic;
using UnityEngine;

public class PlayerSaveHandler : MonoBehaviour
{
	public static PlayerSaveHandler me;
	
	// == PROPERTIES ==
	public Dictionary<SceneType, List<SaveType>> saveTypes { get; private set; }
	public PlayerSave playerSave { get; private set; }
	private bool requiresSave;
	private float nextSaveTime;
	
	
	
	// == INITIALIZATION ==
	/// <summary>
	/// Awake the instance.
	/// </summary>
	void Awake ()
	{
		if (me != null) return;
		me = this;
		
		this.saveTypes = new Dictionary<SceneType, List<SaveType>>();
		this.playerSave = PlayerSave.LoadSavedGame ();
	}
	
	
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start ()
	{
		if (me != this) return;
		
		this.InitializeOtherComponents ();
		SceneController.me.InitializeScenes ();
	}
	
	
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	void FixedUpdate ()
	{
		if (this.requiresSave && Time.time >= this.nextSaveTime)
			this.ActualSaveGame ();
	}
	
	
	
	/// <summary>
	/// Initializes important variables.
	/// </summary>
	private void InitializeOtherComponents ()
	{
		this.Initialize (this.playerSave);
		StringDatabase.me.SetLocalization (this.playerSave.localization, false);
		MusicFader.me.Initialize (this.playerSave);
		SoundController.me.Initialize (this.playerSave);
		UnlockController.me.Initialize (this.playerSave);
		SV.potatoMode = this.playerSave.potatoMode;
		
		PlayerCollectables.me.Initialize (this.playerSave);
		PlayerResources.me.SetValue (ResourceType.Lives, this.playerSave.nLives, false);
	}
	
	
	
	// == SAVE AND LOAD ==
	/// <summary>
	/// Creates a new save game.
	/// </summary>
	public void CreateNewSaveGame ()
	{
		this.playerSave.Reset ();
		
		if (PlayerShooter.me != null)
			PlayerShooter.me.ToggleShooting (false);
			
		if (PlayerMovement.me != null)
			PlayerMovement.me.ToggleCanFreezeTime (false);

		this.playerSave.Save (false);
		this.InitializeOtherComponents ();
	}
	
	/// <summary>
	/// Saves the game.
	/// </summary>
	public void SaveGame (float maxDelay = 15 /* seconds */)
	{
		this.nextSaveTime = (this.requiresSave) ? Mathf.Min(this.nextSaveTime, Time.time + maxDelay) : Time.time + maxDelay;
		this.requiresSave = true;
	}
	
	public void ActualSaveGame (bool force = false)
	{
		if (!this.requiresSave && !force) return;
		
		this.requiresSave = false;
		
		if (this.playerSave != null)
			this.playerSave.Save ();
	}
	
	
	
	// == HANDLING ==
	/// <summary>
	/// Determines if a given SaveType exists for a certain sceneType.
	/// </summary>
	public bool Has (SaveType saveType, SceneType sceneType = SceneType.None)
	{
		if (this.saveTypes == null)
			return false;
		
		if (sceneType == SceneType.None)
		{
			if (LevelController.me == null) return false;
			sceneType = LevelController.me.sceneType;
		}
		
		if (!this.saveTypes.ContainsKey (sceneType))
			return false;
		
		return (this.saveTypes[sceneType].Contains (saveType));
	}
	
	/// <summary>
	/// Adds a given SaveType to the list.
	/// </summary>
	public void Add (SaveType saveType, bool firstTime = true, SceneType sceneType = SceneType.None)
	{
		if (saveTypes == null) return;
		
		// Set the appropriate scene type.
		if (sceneType == SceneType.None)
		{
			if (LevelController.me == null) return;
			sceneType = LevelController.me.sceneType;
		}
		
		// Handle dictionary and add value.
		if (!this.saveTypes.ContainsKey (sceneType))
			this.saveTypes[sceneType] = new List<SaveType>();
			
		// Don't add if it's already there
		if (this.saveTypes[sceneType].Contains (saveType))
			return;
		
		this.saveTypes[sceneType].Add (saveType);
		
		this.SaveGame (15); // seconds
	}
	
	/// <summary>
	/// Initializes the passed PlayerSave object. This will overwrite everything.
	/// </summary>
	/// <param name="ps">The passed PlayerSave object.</param>
	public void Initialize (PlayerSave ps)
	{
		this.saveTypes = new Dictionary<SceneType, List<SaveType>> ();
		
		foreach (var kvp in ps.saveTypes)
		{
			foreach (var item in kvp.Value)
				this.Add (item, false, kvp.Key);
		}
	}
		
	
	
	/// <summary>
	/// Adds a visited scene.
	/// </summary>
	public void AddVisitedScene (SceneType sceneType)
	{
		if (sceneType == SceneType.Intro) return;
		
		if (this.playerSave != null)
			this.playerSave.AddVisitedScene (sceneType);
		
		this.SaveGame (15);
	}
	
	/// <summary>
	/// Has others the visited scenes, excluding those specified.
	/// </summary>
	/// <returns><c>true</c>, if is/are others, <c>false</c> otherwise.</returns>
	public bool HasOtherVisitedScenes (SceneType excludedScene)
	{
		if (this.playerSave == null) return false;
		
		bool moreThanOneVisited = this.playerSave.visitedScenes.Count > 1;
		bool onlyOneVisitedAndThatIsNotTheExcludedScene = (!moreThanOneVisited && this.playerSave.visitedScenes.Count == 1 && !this.playerSave.visitedScenes.Contains (excludedScene));
		
		return moreThanOneVisited || onlyOneVisitedAndThatIsNotTheExcludedScene;
	}
	
	/// <summary>
	/// Determines whether this instance has visited the specified scene.
	/// </summary>
	/// <returns><c>true</c> if this instance has visited the specified scene; otherwise, <c>false</c>.</returns>
	public bool HasVisitedScene (SceneType visitedScene)
	{
		if (this.playerSave == null)
			return false;
		
		return this.playerSave.visitedScenes.Contains (visitedScene);
	}
	
	/// <summary>
	/// Gets the visited scenes.
	/// </summary>
	public List<SceneType> GetVisitedScenes ()
	{
		if (this.playerSave == null)
			return new List<SceneType> ();
		
		return this.playerSave.visitedScenes;
	}
	
	
	
	/// <summary>
	/// Gets the progress of collectibles, measured by collected ones/maximum in that scene.
	/// </summary>
	/// <returns>The collectable progress. A value of (-1|-1) is returned if not found.</returns>
	/// <param name="sceneType">Scene type.</param>
	public KeyValuePair<int, int> GetCollectableProgress (SceneType sceneType)
	{
		if (this.playerSave == null ||
			this.playerSave.collectableProgress == null ||
			!this.playerSave.collectableProgress.ContainsKey (sceneType)) return new KeyValuePair<int, int>(-1, -1);
		
		return this.playerSave.collectableProgress[sceneType];
	}
	
	
	
	/// <summary>
	/// Sets the localization.
	/// </summary>
	public void SetLocalization (Localization _localization)
	{
		if (this.playerSave != null)
			playerSave.SetLocalization (_localization);
		
		SceneController.me.InitializeScenes();
		
		SaveGame (15);
	}
	
	
	
	/// <summary>
	/// Toggles the music.
	/// </summary>
	/// <param name="enabled">If set to <c>true</c> enabled.</param>
	public void ToggleMusic (bool enabled = true)
	{
		if (this.playerSave != null)
			this.playerSave.EnableMusic (enabled);
	}
	
	
	
	/// <summary>
	/// Adds a simple save type.
	/// </summary>
	/// <param name="simpleSaveType">Simple save type.</param>
	public void AddSimpleSaveType (SimpleSaveType simpleSaveType)
	{
		if (this.playerSave == null || simpleSaveType == SimpleSaveType.None) return;
		
		this.playerSave.AddSimpleSaveType (simpleSaveType);
		SaveGame (15);
	}
	
	/// <summary>
	/// Determines whether this playerSave has a simple save type with the given simpleSaveType.
	/// </summary>
	/// <returns><c>true</c> if this instance has simple save the specified simpleSaveType; otherwise, <c>false</c>.</returns>
	public bool HasSimpleSave (SimpleSaveType simpleSaveType)
	{
		if (this.playerSave == null)
			return false;
		
		return this.playerSave.HasSimpleSave (simpleSaveType);
	}
	
	
	
	/// <summary>
	/// Determines whether this instance has unlocked map area the specified sceneType index.
	/// </summary>
	public bool HasUnlockedMapArea (SceneType sceneType, int index)
	{
		return (this.playerSave != null && this.playerSave.HasUnlockedMapArea (sceneType, index));
	}
	
	/// <summary>
	/// Unlocks the map area.
	/// </summary>
	public void UnlockMapArea (SceneType sceneType, int index)
	{
		if (this.playerSave == null) return;
		this.playerSave.UnlockMapArea (sceneType, index);
		
		SaveGame (15);
	}
}
