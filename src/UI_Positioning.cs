/*
 * The options menu, opened with Escape (see PlayerMovement) and closed with Escape or its close
 * button. While it is open the game is menu-frozen. It switches the Low Quality Mode and the
 * music, sets the volume, and moves and scales the movable controls (uiPositions), one selected
 * at a time. Closing it saves.
 * The UI calls: buttons Press_Close, Press_PotatoMode, Press_Music, Press_NextPosition; sliders
 * Change_X, Change_Y, Change_Scale, Change_Volume. TimeFreezer switches entries of buttons by index.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UI_Positioning : MonoBehaviour
{
	public static UI_Positioning me;
	
	public GameObject menu;
	public List<Selectable> buttons;
	public List<UI_Position> uiPositions;
	
	public Text potatoModeText;
	public Text musicText;
	public Text xText;
	public Text yText;
	public Text scaleText;
	public Text volumeText;
	
	public Slider xSlider;
	public Slider ySlider;
	public Slider scaleSlider;
	public Slider volumeSlider;
	
	private bool isOpen;
	private int selectedIndex;
	
	
	
	// == INITIALIZATION ==
	void Awake ()
	{
		me = this;
		this.menu.SetActive (false);
	}
	
	
	
	// == HANDLING ==
	void Update ()
	{
		if (!this.isOpen) return;
		
		if (InputControl.me.GetBool (ButtonName.Escape, true))
			this.TogglePositioning (false);
	}
	
	public void TogglePositioning (bool _on)
	{
		if (_on == this.isOpen) return;
		this.isOpen = _on;
		
		this.menu.SetActive (this.isOpen);
		TimeFreezer.me.ToggleTimeFreeze (this.isOpen, FreezeReason.Menu, false);
		
		if (this.isOpen)
		{
			PlayerMovement.me.AddFreeze (MovementFreeze.Menu);
			this.RefreshControls ();
		}
		else
		{
			PlayerMovement.me.RemoveFreeze (MovementFreeze.Menu);
			PlayerSaveHandler.me.SaveGame (0f);
		}
	}
	
	public void ToggleButtonInteractable (int index, bool _on)
	{
		this.buttons[index].interactable = _on;
	}
	
	private UI_Position GetSelected ()
	{
		return this.uiPositions[this.selectedIndex % this.uiPositions.Count];
	}
	
	/// <summary>
	/// Puts the current values into the sliders and labels.
	/// </summary>
	private void RefreshControls ()
	{
		UI_Position selected = this.GetSelected ();
		this.xSlider.value = selected.x;
		this.ySlider.value = selected.y;
		this.scaleSlider.value = selected.scale;
		this.volumeSlider.value = SoundController.me.GetMasterVolume ();
		
		this.RefreshTexts ();
	}
	
	private void RefreshTexts ()
	{
		if (SV.potatoMode)
			this.potatoModeText.text = StringDatabase.me.GetLocalizedText (StringType.Button_PotatoMode_Active, "Low Quality Mode: On");
		else
			this.potatoModeText.text = StringDatabase.me.GetLocalizedText (StringType.Button_PotatoMode_Inactive, "Low Quality Mode: Off");
		
		if (MusicFader.me.enableMusic)
			this.musicText.text = StringDatabase.me.GetLocalizedText (StringType.Button_Music_Active, "Music: On");
		else
			this.musicText.text = StringDatabase.me.GetLocalizedText (StringType.Button_Music_Inactive, "Music: Off");
		
		UI_Position selected = this.GetSelected ();
		this.xText.text = StringDatabase.me.GetLocalizedText (StringType.Positioning_X, "X") + ": " + selected.x.ToString ("0.##");
		this.yText.text = StringDatabase.me.GetLocalizedText (StringType.Positioning_Y, "Y") + ": " + selected.y.ToString ("0.##");
		this.scaleText.text = StringDatabase.me.GetLocalizedText (StringType.Positioning_Scale, "Scale") + ": " + selected.scale.ToString ("0.##");
		this.volumeText.text = StringDatabase.me.GetLocalizedText (StringType.Positioning_MusicVolume, "Volume") + ": " + Mathf.RoundToInt (SoundController.me.GetMasterVolume () * 100f) + "%";
	}
	
	
	
	// == BUTTONS ==
	public void Press_Close ()
	{
		this.TogglePositioning (false);
	}
	
	public void Press_PotatoMode ()
	{
		SV.potatoMode = !SV.potatoMode;
		this.RefreshTexts ();
	}
	
	public void Press_Music ()
	{
		MusicFader.me.EnableMusic (!MusicFader.me.enableMusic);
		this.RefreshTexts ();
	}
	
	/// <summary>
	/// Selects the next movable control for the X, Y and Scale sliders.
	/// </summary>
	public void Press_NextPosition ()
	{
		this.selectedIndex ++;
		this.RefreshControls ();
	}
	
	public void Change_X (float value)
	{
		UI_Position selected = this.GetSelected ();
		selected.SetPosition (value, selected.y, selected.scale);
		this.RefreshTexts ();
	}
	
	public void Change_Y (float value)
	{
		UI_Position selected = this.GetSelected ();
		selected.SetPosition (selected.x, value, selected.scale);
		this.RefreshTexts ();
	}
	
	public void Change_Scale (float value)
	{
		UI_Position selected = this.GetSelected ();
		selected.SetPosition (selected.x, selected.y, value);
		this.RefreshTexts ();
	}
	
	public void Change_Volume (float value)
	{
		SoundController.me.SetMasterVolume (value);
		this.RefreshTexts ();
	}
}
