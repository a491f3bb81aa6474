/*
 * The stage-select button, shown while the player stands at a teleporter (once other scenes were
 * visited) and hidden while any block is set. Pressed (Press_SelectStage), it opens or closes the
 * list of visited scenes: one entry per scene, cloned from stageEntryPrefab (a Button with a
 * Text), showing the scene name and its collectable progress. Choosing an entry enters that scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UI_SelectStageButton : MonoBehaviour
{
	public static UI_SelectStageButton me;
	
	public GameObject button;
	public GameObject stageList;
	public GameObject stageEntryPrefab;
	
	private LevelTeleporter teleporter;
	private List<string> blocks = new List<string> ();
	private List<GameObject> entries = new List<GameObject> ();
	
	
	
	// == INITIALIZATION ==
	void Awake ()
	{
		me = this;
		this.button.SetActive (false);
		this.stageList.SetActive (false);
	}
	
	
	
	// == HANDLING ==
	/// <summary>
	/// Shows the button for the given teleporter, or hides it for null. With setTeleporter false the
	/// current teleporter is kept, so the button comes back once the blocks are lifted.
	/// </summary>
	public void ToggleButtonActive (LevelTeleporter _teleporter, bool setTeleporter = true)
	{
		if (setTeleporter)
			this.teleporter = _teleporter;
		
		bool show = _teleporter != null && this.blocks.Count == 0;
		
		this.button.SetActive (show);
		if (!show)
			this.ToggleStageList (false);
	}
	
	public void SetBlock (string reason, bool _on)
	{
		if (_on && !this.blocks.Contains (reason))
			this.blocks.Add (reason);
		
		if (!_on)
			this.blocks.Remove (reason);
		
		this.ToggleButtonActive (this.teleporter);
	}
	
	private void ToggleStageList (bool _on)
	{
		foreach (GameObject entry in this.entries)
			Destroy (entry);
		this.entries.Clear ();
		
		this.stageList.SetActive (_on);
		if (!_on) return;
		
		foreach (SceneType sceneType in PlayerSaveHandler.me.GetVisitedScenes ())
		{
			string text = SceneController.me.GetSceneName (sceneType);
			
			KeyValuePair<int, int> progress = PlayerSaveHandler.me.GetCollectableProgress (sceneType);
			if (progress.Value > 0)
				text += "  " + progress.Key.ToString () + " / " + progress.Value.ToString ();
			
			GameObject entry = Instantiate (this.stageEntryPrefab);
			entry.transform.SetParent (this.stageList.transform);
			entry.GetComponentInChildren<Text> ().text = text;
			
			SceneType chosen = sceneType;
			entry.GetComponent<Button> ().onClick.AddListener (() => this.Press_Stage (chosen));
			
			this.entries.Add (entry);
		}
	}
	
	
	
	// == BUTTONS ==
	public void Press_SelectStage ()
	{
		this.ToggleStageList (!this.stageList.activeSelf);
	}
	
	public void Press_Stage (SceneType sceneType)
	{
		this.ToggleButtonActive (null);
		LevelController.me.ChangeScene (sceneType);
	}
}
