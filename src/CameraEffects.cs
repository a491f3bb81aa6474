/*
 * Holds the singleton that drives full-screen overlay effects: flashes, low-life vignettes, death
 * and start-game overlays, the door animation with its sounds, floating UI text and the game-over
 * sequence. Awake hides every overlay, and callers then switch each one on or off through its
 * toggle method. Spawned text and life effects are instantiated from prefabs and parented under
 * the UI_LifeLost object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class CameraEffects : MonoBehaviour {

	public static CameraEffects me;
	public GameObject timeFreezeActive;
	public GameObject flashWhite;
	public GameObject flashRed;
	public GameObject startGame;
	public GameObject playerDeath;
	public GameObject lowLife;
	public GameObject lowLifeHarsh;
	public GameObject textPrefab;

	public GameObject openDoorModel;
	public List<GameObject> openDoorMeshes;

	public GameObject GameOverScreen;

	public GameObject openDoorSound;
	public GameObject closeDoorSound;

	public GameObject lostLifeUIEffect;
	public GameObject restoreLifesUIEffect;

	private Coroutine gameOverEffect;

	void Awake () {
		// A second instance returns before touching anything, which leaves the first as the
		// singleton and its own overlays untouched.
		if(me != null){return;}
		me = this;
		ToggleTimeFreezeEffect (false);
		ToggleFlashWhiteEffect(false);
		ToggleFlashRedEffect(false);
		TogglePlayerDeathEffect(false);
		ToggleLowLifeEffect(false);
		ToggleLowLifeHarshEffect(false);
		StartGameEffect(false);
		ToggleDoorModel(false);
		openDoorSound.SetActive(false);
		closeDoorSound.SetActive(false);
		GameOverScreen.SetActive (false);
	}
	public void OpenDoorSound(bool open = true){
		// Both sounds are deactivated first, so only the requested one is left active.
		openDoorSound.SetActive(false);
		closeDoorSound.SetActive(false);
		if (open == true) {
			openDoorSound.SetActive(true);
		}
		else
		{
			closeDoorSound.SetActive(true);
		}
	}

		
	// Update is called once per frame
	void Update () {
		
	}
	public void ToggleTimeFreezeEffect(bool show = true){
		timeFreezeActive.SetActive (show);
	}
	public void TogglePlayerDeathEffect(bool show = true){
		playerDeath.SetActive (show);
	}
	public void ToggleLowLifeEffect(bool show = true){
		lowLife.SetActive (show);
	}
	public void ToggleLowLifeHarshEffect(bool show = true){
		lowLifeHarsh.SetActive (show);
	}
	public void ToggleFlashWhiteEffect(bool show = true){
		flashWhite.SetActive (show);
	}
	public void ToggleFlashRedEffect(bool show = true){
		flashRed.SetActive (show);
	}
	public void StartGameEffect(bool show = true){
		startGame.SetActive (show);
	}
	/// <summary>
	/// Spawns a prefab that must carry SpawnedUIItem and UIEffect; xpos and ypos are fractions of
	/// the screen size.
	/// </summary>
	public void ShowText(string s, Color startcol, float xpos = 0.5f, float ypos = 0.5f, bool fadecolor = true, float changedur = 5f, float sizespeed = 1.01f, int fontsize = 22){
		GameObject newTextObj = Instantiate (textPrefab);
		SpawnedUIItem newTextScrolling = newTextObj.GetComponent<SpawnedUIItem> ();
		Text newText = newTextScrolling.myText;
		newText.text = s;
		newText.fontSize = fontsize;

		// Screen.width / (1/xpos) equals Screen.width * xpos, so x = width * (1 - xpos); with
		// width 1000 and xpos 0.65, x = 350.
		Rect spawnPosition = new Rect (Screen.width - Screen.width / (1f/xpos), Screen.height - Screen.height / (1f/ypos), 500, 500); 
		newTextScrolling.myRectTransform.position = spawnPosition.position; 
		newTextObj.transform.SetParent (UI_LifeLost.me.gameObject.transform);
		// Without fading, the text keeps the prefab's UIEffect settings and startcol is not
		// applied.
		if(fadecolor == false){return;}
		UIEffect uiEffect = newTextObj.GetComponent<UIEffect>();
		uiEffect.Initialize(startcol);
		uiEffect.colorChangeDuration = changedur;
		uiEffect.sizeChangeSpeed = sizespeed;
	}
	/// <summary>
	/// This overload is a coroutine and only runs when passed to StartCoroutine; it waits delay
	/// seconds and then spawns the text.
	/// </summary>
	public IEnumerator ShowText(float delay, string s, Color startcol, float xpos, float ypos, bool fadecolor = true, float changedur = 5f, float sizespeed = 1.01f, int fontsize = 22, RectTransform parenttrans = null){
		yield return new WaitForSeconds(delay);
		ShowText(s, startcol, xpos, ypos, fadecolor, changedur, sizespeed, fontsize);
	}
	public void ShowLostLifeUIEffect(){
		GameObject newEffect = Instantiate(lostLifeUIEffect);
		SpawnedUIItem newItem = newEffect.GetComponent<SpawnedUIItem> ();
		// Width minus half the width puts the effect at the screen centre, for example 960 on a
		// 1920-wide screen.
		Rect spawnPosition = new Rect (Screen.width - Screen.width / 2f, Screen.height - Screen.height / 2f, 500, 500); 
		newItem.myRectTransform.position = spawnPosition.position; 
		newEffect.transform.SetParent (UI_LifeLost.me.gameObject.transform);
	}
	public void ShowRestoreLifesUIEffect(){
		GameObject newEffect = Instantiate(restoreLifesUIEffect);
		SpawnedUIItem newItem = newEffect.GetComponent<SpawnedUIItem> ();
		Rect spawnPosition = new Rect (Screen.width - Screen.width / 2f, Screen.height - Screen.height / 2f, 500, 500); 
		newItem.myRectTransform.position = spawnPosition.position; 
		newEffect.transform.SetParent (UI_LifeLost.me.gameObject.transform);
	}

	public void OpenDoorEffect(bool open = true){
		ToggleDoorModel(true);
		OpenDoorSound(open);
		// The door Animator needs a bool parameter named Open.
		openDoorModel.GetComponent<Animator>().SetBool("Open", open);
	}
	public void ToggleDoorModel(bool show = true){
		foreach (GameObject g in openDoorMeshes) {
			g.SetActive(show);
		}
	}
	public void ToggleGameOverEffect(bool show = true){
		Debug.Log ("ToggleGameOverEffect: " + show);
		// Runs as a coroutine on this object, so deactivating the object stops a running sequence,
		// as does the next toggle.
		if (gameOverEffect != null) StopCoroutine(gameOverEffect);
		gameOverEffect = StartCoroutine(RunGameOverEffect(show));
	}
	IEnumerator RunGameOverEffect(bool show = true){
		if (show == true) {
			// Show sequence: hide the interfaces, zoom to 2 and fade at once; red flash and Game
			// Over text after one second; a second fade two seconds later.
			UIStatic.me.ToggleDefaultInterface(false);
			UIStatic.me.ToggleMobileInterface(false);
			CameraMover.me.SetZoom (2f);
			GameOverScreen.SetActive (true);
			ScreenFader.me.StartFading (false, 0.5f);
			yield return new WaitForSeconds (1f);
			ToggleFlashRedEffect ();
			ShowText ("Game Over!", Color.red, 0.65f, 0.45f, true, 3f, 1.01f, 52);
			yield return new WaitForSeconds (2f);
			ScreenFader.me.StartFading (true, 0.5f);
		} else {
			// Hiding undoes the screen, zoom and red flash immediately, without waiting.
			GameOverScreen.SetActive (false);
			CameraMover.me.ResetZoom ();
			ToggleFlashRedEffect (false);
		}
	}
}
