/*
 * Opens and closes a map view. Turning it on freezes time and player movement, blocks the stage
 * select button, hides the default and mobile interfaces, enables the map camera in place of
 * CameraMover, and turns on pinch zoom; turning it off reverses these steps. Map areas are
 * gathered from hideGOs' children when LevelController raises OnInitializeLevel, and each one
 * starts hidden or revealed by its saved unlock state. Update closes the map on Escape or the map
 * button, and SwitchMapActive flips it.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapCameraHandler : MonoBehaviour
{
	public static MapCameraHandler me;
	private bool isActive;
	
	public Camera myCamera;
	public GameObject hideGOs;
	
	List<DarkMapArea> areas;
	
	public PinchZoom zoomer;



	
	// == INITIALIZATION ==
    void Awake ()
    {
		me = this;
		
		areas = new List<DarkMapArea> ();
    }
	
	void Start ()
	{
		// Forced because isActive already starts false and the early return would otherwise skip
		// all setup; init skips the GUI and zoom toggles.
		this.ToggleMapActive (false, true, true);
	}
	
	
	
	// == HANDLING ==
	void Update ()
	{
		if (!this.isActive) return;
		
		if (InputControl.me.GetBool (ButtonName.Escape, true) || InputControl.me.GetBool (ButtonName.ToggleMap, true))
			this.ToggleMapActive (false);
	}
	
	private void Initialize ()
	{
		this.hideGOs.SetActive (true);
		for (int i = 0; i < this.hideGOs.transform.childCount; i ++)
		{
			DarkMapArea area = this.hideGOs.transform.GetChild (i).GetComponent <DarkMapArea> ();
			
			if (area == null) continue;
			// Ids follow child order, counting children without a DarkMapArea, so each id matches
			// the index passed to the saved unlock lookup.
			area.id = i;
			
			bool isUnlocked = PlayerSaveHandler.me.HasUnlockedMapArea (LevelController.me.sceneType, i);
			area.ToggleActive (false, isUnlocked);
			
			this.areas.Add (area);
		}
	}
	
	public void SwitchMapActive ()
	{
		this.ToggleMapActive (!this.isActive);
	}
	
    public void ToggleMapActive (bool _isActive, bool force = false, bool init = false)
    {
		// A repeated call with the same state does nothing unless it is forced.
		if (_isActive == this.isActive && !force) return;
		
		
		
		// set active
		this.isActive = _isActive;
		
		
		
		// active things
		if (this.isActive)
		{
			UI_SelectStageButton.me.ToggleButtonActive (null, false);
			UI_SelectStageButton.me.SetBlock ("MapActive", true);
		}
		else
		{
			UI_SelectStageButton.me.SetBlock ("MapActive", false);
		}

		
		// ensure the game will be frozen while the map is open
		TimeFreezer.me.ToggleTimeFreeze (this.isActive, FreezeReason.Menu, false);
		
		
		
		// toggle all areas
		foreach (DarkMapArea area in this.areas)
			area.ToggleActive (this.isActive, false);
		
		
		
		// freeze player movement, toggle scenery stuff
		if (this.isActive)
		{
			PlayerMovement.me.AddFreeze (MovementFreeze.Map);
			UI_SelectStageButton.me.ToggleButtonActive (null, false);
		}
		else
		{
			PlayerMovement.me.RemoveFreeze (MovementFreeze.Map);
		}



		// toggle gui elements
		if (!init)
		{
			UIStatic.me.ToggleDefaultInterface (!this.isActive);
			UIStatic.me.ToggleMobileInterface (!this.isActive);
			if (this.isActive) UIStatic.me.ToggleMapButton (true);
		}
		
		
		
		// toggle cameras
		this.myCamera.enabled = this.isActive;
		// The map camera and the level camera mover are switched opposite to each other, so only
		// one of them is active.
		CameraMover.me.ToggleActive (!this.isActive, false);

		
		
		// Zoom option
		if (!init)
			this.zoomer.ToggleActive (this.isActive);
    }
	
	
	void OnEnable ()
	{
		LevelController.OnInitializeLevel += this.Initialize;
	}
	void OnDisable ()
	{
		LevelController.OnInitializeLevel -= this.Initialize;
	}
}
