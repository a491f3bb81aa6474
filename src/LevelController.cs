/*
 * Per-scene controller that drives a level through initialization, an animated start and an
 * animated exit, raising static events at each stage and exposing itself through the static me.
 * Start runs the subclass hook MyStart, then InitializeLevel. That fires OnInitializeLevel and
 * either starts a SceneController coroutine or goes straight to InitializeLevel_Part2, which
 * places the player, refreshes the collectable display, saves and, unless lives are negative,
 * starts the intro that fires OnStartLevel. EndLevel and ChangeScene fire OnEndLevel, freeze the
 * player and run timed coroutines that end by loading a scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LevelController : MonoBehaviour {

	public delegate void InitializeLevelAction();
	/// <summary>
	/// Listeners subscribe without needing a reference to the controller, and must remove
	/// themselves again, as AntiTimeFreezeField does in OnDisable.
	/// </summary>
	public static event InitializeLevelAction OnInitializeLevel;

	public delegate void StartLevelAction();
	public static event StartLevelAction OnStartLevel;

	public delegate void EndLevelAction();
	public static event EndLevelAction OnEndLevel;

	/// <summary>
	/// Set in Awake without checking for an existing instance, so the most recently awakened
	/// controller is the one used.
	/// </summary>
	public static LevelController me;
	private Vector3 respawnPosition;
	public SceneType sceneType;

	public GameObject UI;

	public bool levelIsInitialized { get; private set; }
	public bool levelIsStarted { get; private set; }
	/// <summary>
	/// Counted up by RegisterCollectable and CollectCollectable; both counts feed
	/// UpdateCollectableText.
	/// </summary>
	public int nCollectablesTotal { get; private set; }
	public int nCollectablesCollected { get; private set; }

	public bool levelIntroIsRunning { get; private set; }

	void Awake() {
		me = this;
		this.levelIsInitialized = false;
		this.levelIsStarted = false;
		this.nCollectablesTotal = 0;
		this.nCollectablesCollected = 0;

		// Activating the UI here, in Awake, lets objects under it run their own Awake before the
		// level's initialization uses them.
		if (UI != null
			&& !UI.activeSelf
			) {
			UI.SetActive(true);
		}

		this.MyAwake();
	}

	// Use this for initialization
	void Start () {
		this.MyStart();
		// Subclass setup in MyStart happens before OnInitializeLevel fires.
		this.InitializeLevel();
	}

	public virtual void MyAwake() {}
	public virtual void MyStart() {}
	public virtual void MyLateStart() {}

	public virtual void PerformAction(int index) {}     // connection with UserInterface_Interaction

	public virtual void StartBossFight(EnemyCharacter bossChar) {}
	public virtual void WinBossFight(EnemyCharacter bossChar) {}
	public virtual void ResetBossFight(EnemyCharacter bossChar) {}

	public virtual void SetEventStep(int id) {}

	private void InitializeLevel() {
		// making player invincible
		if (PlayerCharacter.me != null) {
			PlayerCharacter.me.ToggleIndestructable(true);
		}

		// cutscene
		this.levelIntroIsRunning = true;

		// trigger other level initiation stuff (what spawns in it is set up at once)
		this.levelIsInitialized = true;
		if (LevelController.OnInitializeLevel != null) {
			LevelController.OnInitializeLevel();
		}

		// wait for other stuff
		if (SceneController.me.waitForPooledObjects) {
			StartCoroutine(SceneController.me.FinishLoading());
		} else {
			this.InitializeLevel_Part2();
		}
	}

	public void InitializeLevel_Part2() {
		// respawning player
		if (PlayerMovement.me != null) {
			// respawnPosition is whatever SetRespawnPosition stored before this point, or the zero
			// vector if nothing was set.
			PlayerMovement.me.SetToPosition(this.GetRespawnPosition(), false);
		}

		// update collectables
		this.UpdateCollectableText();

		// force update player's health, keys, etc
		if (PlayerResources.me != null) {
			PlayerResources.me.ForceUpdates();
		}

		// add visited level to player's history (even when it's loaded via dev commands
		PlayerSaveHandler.me.AddVisitedScene(this.sceneType);

		// for dev commands: after teleporting the player gets saved
		PlayerSaveHandler.me.SaveGame(0f);

		// stuff that is start after level introduction
		this.MyLateStart();

		// starting the fancy way!
		if (PlayerResources.me.GetValue(ResourceType.Lives) >= 0) {
			StartCoroutine(this.RunLevelStartFancy());
		} else {// to NOT put player back to life when he dies and then goes to the main menu scene and then clicks 'resume'
			PlayerCharacter.me.LevelStart_GameOver();

			// letting player vulnerable again (the intro does so when it ends)
			if (PlayerCharacter.me != null) {
				PlayerCharacter.me.ToggleIndestructable(false);
			}
		}
	}

	private void TestKill() {
		PlayerResources.me.ChangeValue(ResourceType.Lives, -1f, true);
		PlayerCharacter.me.Kill(false);
	}

	#region "level start & end"
	/// <summary>
	/// alreadyCollected counts the item as collected straight away, so the displayed ratio can
	/// start above zero.
	/// </summary>
	public void RegisterCollectable(bool alreadyCollected) {
		this.nCollectablesTotal++;
		if (alreadyCollected) {
			this.nCollectablesCollected++;
		}
	}

	public void CollectCollectable() {
		this.nCollectablesCollected++;
		this.UpdateCollectableText();
	}

	public void UpdateCollectableText() {
		if (UIStatic.me == null) {
			return;
		}

		// Builds two parallel strings, labels and values, whose lines match one to one through the
		// paired "\n" separators. Example with the default names: 3 of 5 collectables and 2
		// security cards give "Collectables: \nSecurity Cards: " and "3 / 5\n2". At 5 of 5, the
		// first line of both strings turns green. With neither, both strings stay empty.
		string nameResult = "";
		string NCollectibleResult = "";

		if (this.nCollectablesTotal > 0) {
			string name = StringDatabase.me.GetLocalizedText(StringType.Collectables, "Collectables") + ": ";
			string collected = this.nCollectablesCollected.ToString() + " / " + this.nCollectablesTotal.ToString();
			if (this.nCollectablesCollected == this.nCollectablesTotal) {
				name = SV.MakeColorText(name, Color.green);
				collected = SV.MakeColorText(collected, Color.green);
			}
			nameResult += name;
			NCollectibleResult += collected;
		}

		// security cards
		int nSecurityCards = PlayerCollectables.me.GetNCollectables(CollectableType.SecurityCard);
		if (nSecurityCards > 0) {
			string name = StringDatabase.me.GetLocalizedText(StringType.SecurityCards, "Security Cards") + ": ";
			string amount = nSecurityCards.ToString();

			if (nameResult != "") {
				nameResult += "\n";
				NCollectibleResult += "\n";
			}

			nameResult += name;
			NCollectibleResult += amount;
		}

		UIStatic.me.SetCollectablesText(nameResult, NCollectibleResult);
	}

	public Vector3 GetRespawnPosition() {
		return this.respawnPosition;
	}

	public void SetRespawnPosition(Vector3 _respawnPosition) {
		this.respawnPosition = _respawnPosition;
	}

	/// <summary>
	/// Plain intro, about four seconds of waits: the scene name for one second, then with "Start!"
	/// for two, then a one-second fade. Only then is the player released, OnStartLevel fired and
	/// the level marked started.
	/// </summary>
	private IEnumerator RunLevelStart() {
		PlayerMovement.me.RemoveAllFreezes();
		TimeFreezer.me.RemoveAllFreezes();

		PlayerMovement.me.AddFreeze(MovementFreeze.LevelIntroduction);

		ScreenFader.me.StartFading(true, 0);

		MusicFader.me.StartFading(false, 3, true, MusicType.Level);


		UI_LifeLost.me.SetText(SceneController.me.GetSceneName(this.sceneType) + "\n", false);
		UI_LifeLost.me.ToggleVisible(true);
		yield return new WaitForSeconds(1);

		UI_LifeLost.me.SetText(SceneController.me.GetSceneName(this.sceneType) + "\nStart!", false);
		yield return new WaitForSeconds(2);
		UI_LifeLost.me.ToggleVisible(false);


		ScreenFader.me.StartFading(false, 1f, false);
		yield return new WaitForSeconds(1f);

		PlayerMovement.me.RemoveFreeze(MovementFreeze.LevelIntroduction);

		if (LevelController.OnStartLevel != null) {
			LevelController.OnStartLevel();
		}
		this.levelIsStarted = true;

		// letting player vulnerable again
		PlayerCharacter.me.ToggleIndestructable(false);
	}

	/// <summary>
	/// Fancy intro, about five seconds of waits: level name, a half-second fade, door opening,
	/// camera zoom and the interface returning. The freeze is removed and OnStartLevel fired only
	/// after the last wait. levelIntroIsRunning stays true until this finishes.
	/// </summary>
	private IEnumerator RunLevelStartFancy() {
		PlayerMovement.me.RemoveAllFreezes();
		TimeFreezer.me.RemoveAllFreezes();

		// setup things
		CameraMover.me.SetZoom(CameraMover.me.effectStartZoom);
		CameraEffects.me.ToggleDoorModel(true);
		UIStatic.me.ToggleDefaultInterface(false);
		UIStatic.me.ToggleMobileInterface(false);

		PlayerMovement.me.AddFreeze(MovementFreeze.LevelIntroduction);
		ScreenFader.me.StartFading(true, 0);

		MusicFader.me.StartFading(false, 3, true, MusicType.Level);

		// level name
		CameraEffects.me.ShowText(SceneController.me.GetSceneName(this.sceneType), Color.blue, 0.5f, 0.5f, true, 3f, 1.01f, 44);
		yield return new WaitForSeconds(2.5f);
		ScreenFader.me.StartFading(false, 0.5f, false);
		yield return new WaitForSeconds(0.5f);

		CameraEffects.me.OpenDoorEffect(true);
		yield return new WaitForSeconds(1f);
		CameraMover.me.StartZoomingLevelStart(0.5f);

		UIStatic.me.ToggleDefaultInterface(true);
		UIStatic.me.ToggleMobileInterface(true);

		yield return new WaitForSeconds(1f);


		CameraEffects.me.ToggleDoorModel(false);
		PlayerMovement.me.RemoveFreeze(MovementFreeze.LevelIntroduction);
		if (LevelController.OnStartLevel != null) {
			LevelController.OnStartLevel();
		}
		this.levelIntroIsRunning = false;
		this.levelIsStarted = true;

		// letting player vulnerable again
		PlayerCharacter.me.ToggleIndestructable(false);
	}

	public void EndLevel(LevelTeleporter teleporter, bool doFancy = true) {
		this.levelIsStarted = false;
		// The save happens before OnEndLevel fires and before any exit animation runs.
		PlayerSaveHandler.me.SaveGame(0f);

		if (LevelController.OnEndLevel != null) {
			LevelController.OnEndLevel();
		}

		PlayerMovement.me.AddFreeze(MovementFreeze.LevelEnd);
		// also making player however UNVULNERABLE (although they can't be damaged while freezed anyways)
		PlayerCharacter.me.ToggleIndestructable(true);

		if (doFancy) {
			// Either coroutine loads teleporter.connetedScene at its end. With a null teleporter,
			// no door opens and no scene is loaded.
			StartCoroutine(this.RunLevelEndFancy(teleporter));
		} else {
			StartCoroutine(this.RunLevelEnd(teleporter));
		}
	}

	/// <summary>
	/// The waits add up to nine seconds: door at 0.5 s, camera zoom, music and screen fade, then
	/// the scene name and "Clear!" texts before the next scene loads.
	/// </summary>
	private IEnumerator RunLevelEndFancy(LevelTeleporter teleporter) {
		// Setup things
		UIStatic.me.ToggleDefaultInterface(false);
		UIStatic.me.ToggleMobileInterface(false);
		// also making player however UNVULNERABLE (although they can't be damaged while freezed anyways)
		PlayerCharacter.me.ToggleIndestructable(true);
		yield return new WaitForSeconds(0.5f);

		if (teleporter != null) {
			teleporter.OpenExitDoor();
		}
		yield return new WaitForSeconds(1f);

		CameraMover.me.StartZoomingLevelEnd(0.5f);
		yield return new WaitForSeconds(1f);

		MusicFader.me.StartFading(true, 1f, true, MusicType.Level);

		CameraEffects.me.OpenDoorEffect(false);
		yield return new WaitForSeconds(1f);
		ScreenFader.me.StartFading(true, 1f);
		yield return new WaitForSeconds(1.5f);


		// text
		CameraEffects.me.ShowText(SceneController.me.GetSceneName(this.sceneType), Color.blue, 0.5f, 0.45f, true, 3f, 1.01f, 36);
		yield return new WaitForSeconds(1f);
		CameraEffects.me.ShowText("Clear!", Color.blue, 0.5f, 0.55f, true, 3f, 1.01f, 36);
		yield return new WaitForSeconds(3f);

		if (teleporter != null) {
			SceneController.me.LoadScene(teleporter.connetedScene);
		}
	}

	/// <summary>
	/// Non-fancy exit, about six seconds: door, music and screen fade, then the scene name and the
	/// localized clear text shown through UI_LifeLost.
	/// </summary>
	private IEnumerator RunLevelEnd(LevelTeleporter teleporter) {
		PlayerMovement.me.AddFreeze(MovementFreeze.LevelEnd);

		yield return new WaitForSeconds(0.5f);

		if (teleporter != null) {
			teleporter.OpenExitDoor();
		}

		MusicFader.me.StartFading(true, 1f, true, MusicType.Level);

		yield return new WaitForSeconds(1f);
		ScreenFader.me.StartFading(true, 1f);
		yield return new WaitForSeconds(1.5f);

		UI_LifeLost.me.SetText(SceneController.me.GetSceneName(this.sceneType) + "\n", false);
		UI_LifeLost.me.ToggleVisible(true);
		yield return new WaitForSeconds(1);
		UI_LifeLost.me.SetText(SceneController.me.GetSceneName(this.sceneType) + "\n" + StringDatabase.me.GetLocalizedText(StringType.LevelClear, "Clear") + "!", false);
		yield return new WaitForSeconds(2);

		if (teleporter != null) {
			SceneController.me.LoadScene(teleporter.connetedScene);
		}
	}


	/// <summary>
	/// Same setup as EndLevel, but the target scene is given directly. Both coroutines therefore
	/// need no teleporter and always load the scene after two seconds of waits.
	/// </summary>
	public void ChangeScene(SceneType sceneType, bool doFancy = true) {
		this.levelIsStarted = false;
		PlayerSaveHandler.me.SaveGame(0f);

		if (LevelController.OnEndLevel != null) {
			LevelController.OnEndLevel();
		}

		PlayerMovement.me.AddFreeze(MovementFreeze.LevelEnd);
		// also making player however UNVULNERABLE (although they can't be damaged while freezed anyways)
		PlayerCharacter.me.ToggleIndestructable(true);

		if (doFancy) {
			StartCoroutine(this.RunLevelEnd_SceneChangeFancy(sceneType));
		} else {
			StartCoroutine(this.RunLevelEnd_SceneChange(sceneType));
		}
	}

	private IEnumerator RunLevelEnd_SceneChange(SceneType sceneType) {
		MusicFader.me.StartFading(true, 1f, true, MusicType.Level);

		yield return new WaitForSeconds(0.5f);
		ScreenFader.me.StartFading(true, 1f);
		yield return new WaitForSeconds(1.5f);

		SceneController.me.LoadScene(sceneType);
	}

	private IEnumerator RunLevelEnd_SceneChangeFancy(SceneType sceneType) {
		UIStatic.me.ToggleDefaultInterface(false);
		UIStatic.me.ToggleMobileInterface(false);

		MusicFader.me.StartFading(true, 1f, true, MusicType.Level);
		CameraEffects.me.OpenDoorEffect(false);

		yield return new WaitForSeconds(0.5f);
		ScreenFader.me.StartFading(true, 1f);
		yield return new WaitForSeconds(1.5f);

		SceneController.me.LoadScene(sceneType);
	}
	#endregion
	
}
