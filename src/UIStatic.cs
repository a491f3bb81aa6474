/*
 * The HUD: shows and hides its child groups (default interface, mobile interface, map button,
 * freeze-time button, game-over buttons) and sets the two collectables texts. The map button
 * calls Press_Map and the game-over button calls Press_RestoreLives.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIStatic : MonoBehaviour
{
	public static UIStatic me;
	
	public CanvasScaler canvasScaler;
	
	public GameObject defaultInterface;
	public GameObject mobileInterface;
	public GameObject mapButton;
	public GameObject freezeTimeButton;
	public GameObject gameOverButtons;
	
	public Text collectablesNameText;
	public Text collectablesText;
	
	
	
	// == INITIALIZATION ==
	void Awake ()
	{
		me = this;
	}
	
	
	
	// == HANDLING ==
	public void ToggleDefaultInterface (bool _on)
	{
		this.defaultInterface.SetActive (_on);
		this.mapButton.SetActive (_on);
	}
	
	/// <summary>
	/// The touch controls are only shown on mobile builds.
	/// </summary>
	public void ToggleMobileInterface (bool _on)
	{
		this.mobileInterface.SetActive (_on && SV.isMobile);
	}
	
	public void ToggleMapButton (bool _on)
	{
		this.mapButton.SetActive (_on);
	}
	
	public void ShowFreezeTimeButton (bool _on)
	{
		this.freezeTimeButton.SetActive (_on);
	}
	
	public void ToggleGameOverButtons (bool _on)
	{
		this.gameOverButtons.SetActive (_on);
	}
	
	public void SetCollectablesText (string names, string amounts)
	{
		this.collectablesNameText.text = names;
		this.collectablesText.text = amounts;
	}
	
	
	
	// == BUTTONS ==
	public void Press_Map ()
	{
		MapCameraHandler.me.SwitchMapActive ();
	}
	
	public void Press_RestoreLives ()
	{
		PlayerCharacter.me.PrepareWatchAd ();
	}
}
