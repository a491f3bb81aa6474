/*
 * Acts as a level entrance, exit or level portal depending on teleporterType, and shows only the
 * matching model. The entrance registers itself statically and sets the respawn point when the
 * level initializes, and both doors close when the level starts. Touching an exit whose connected
 * scene is unvisited ends the level. Otherwise, once other scenes have been visited, the
 * stage-select button is offered, postponed until the level has started.
 */
using UnityEngine;

public class LevelTeleporter : MonoBehaviour
{
	public TeleporterType teleporterType;
	public SceneType connetedScene;

	public GameObject modelEntrance;
	public GameObject modelExit;
	public GameObject modelLevel;
	public Animator animEntrance;
	public Animator animExit;

	public static LevelTeleporter entrance;
	public GameObject spawnPos;
	bool interactableUIisShown;

	void Awake(){
		if (teleporterType == TeleporterType.Entrance) {
			// Every entrance overwrites this static, so with several entrances the last one to
			// wake wins.
			entrance = this;
		}
		modelEntrance.SetActive(teleporterType == TeleporterType.Entrance);
		modelExit.SetActive(teleporterType == TeleporterType.Exit);
		modelLevel.SetActive(teleporterType == TeleporterType.Level);
	}

	void Start () {
		// The forced hide clears the stage-select button at start, whatever its previous state.
		ToggleInteractableUI(false, true);
	}

	void OnTriggerEnter2D(Collider2D c){
		if(c.isTrigger){return;}
		if(c.gameObject != PlayerMovement.me.gameObject){return;}
		// Exits with a connected, not yet visited scene end the level at once instead of offering
		// the stage-select button.
		if (teleporterType == TeleporterType.Exit && connetedScene != SceneType.None && !PlayerSaveHandler.me.HasVisitedScene (connetedScene)) {
			PlayerMovement.me.ChangeLevelAnimation();
			LevelController.me.EndLevel(this);
		}
		else if (PlayerSaveHandler.me != null && LevelController.me != null && PlayerSaveHandler.me.HasOtherVisitedScenes(LevelController.me.sceneType)){
			ToggleInteractableUI(true, false);
		}
	}

	void OnTriggerExit2D(Collider2D c){
		if(c.isTrigger){return;}
		if(c.gameObject != PlayerMovement.me.gameObject){return;}
		if (interactableUIisShown) {
			ToggleInteractableUI(false, false);
		}
	}

	void Initialize(){
		if (teleporterType == TeleporterType.Entrance) {
			SetRespawnPosition();
		}
	}

	public void SetRespawnPosition(){
		// The respawn point sits one unit above the spawn marker.
		LevelController.me.SetRespawnPosition (spawnPos.transform.position + Vector3.up);
	}
	
	void OnEnable () {
		LevelController.OnInitializeLevel += Initialize;
		LevelController.OnStartLevel += CloseEntranceDoor;
	}

	void OnDisable () {
		LevelController.OnInitializeLevel -= Initialize;
		LevelController.OnStartLevel -= CloseEntranceDoor;
		// Also drops a pending deferred show, so it cannot run on a disabled teleporter.
		LevelController.OnStartLevel -= ShowInteractableUIAfterLevelStart;
	}

	void CloseEntranceDoor(){
		if (teleporterType == TeleporterType.Entrance && animEntrance != null && animEntrance.gameObject.activeSelf){
			animEntrance.SetBool("isOpen", false);
		}
		if(teleporterType == TeleporterType.Exit && animExit != null && animExit.gameObject.activeSelf){
			animExit.SetBool("isOpen", false);
		}
	}

	public void OpenExitDoor(){
		if(teleporterType != TeleporterType.Exit){return;}
		if(animExit != null && animExit.gameObject.activeSelf){
			animExit.SetBool("isOpen", true);
		}
	}

	void ShowInteractableUIAfterLevelStart(){
		// Unsubscribes itself first, so it runs once per deferral.
		LevelController.OnStartLevel -= ShowInteractableUIAfterLevelStart;
		ToggleInteractableUI(true, true);
	}

	public void ToggleInteractableUI(bool _show, bool force = false){
		if (interactableUIisShown == _show && !force) {return;}
		// An unforced show before the level starts is postponed: the handler is queued on
		// OnStartLevel and the flag stays unchanged.
		if (!force & _show) {
			if(LevelController.me == null || LevelController.me.levelIsStarted == false){
				LevelController.OnStartLevel += ShowInteractableUIAfterLevelStart;
				return;
			}
		}
		interactableUIisShown = _show;
		if (interactableUIisShown) {
			UI_SelectStageButton.me.ToggleButtonActive (this);
		}
		else {
			UI_SelectStageButton.me.ToggleButtonActive (null);
		}
	}
}
