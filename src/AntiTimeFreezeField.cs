/*
 * Shows one of two models depending on an on/off state, and flips that state whenever any listed
 * switch fires either of its toggle events. Each level initialization puts it back to startActive.
 */
using UnityEngine;
using System.Collections.Generic;

public class AntiTimeFreezeField : MonoBehaviour {
	public bool startActive = true;
	private bool isActive;

	public GameObject activeModel;
	public GameObject inactiveModel;

	public List<Switch> mySwitches;

	private void Initialize() {
		// force makes the models update even when isActive already equals startActive, so both
		// models start out matching the state.
		this.ToggleActive(this.startActive, true);
	}

	public void SwitchActive() {
		this.ToggleActive(!this.isActive);
	}

	private void ToggleActive(bool _active, bool force = false) {
		if (this.isActive == _active && !force) {
			return;
		}
		this.isActive = _active;

		if (this.activeModel != null) {
			this.activeModel.SetActive(this.isActive);
		}
		if (this.inactiveModel != null) {
			this.inactiveModel.SetActive(!this.isActive);
		}
	}

	private void OnEnable() {
		foreach (Switch s in this.mySwitches) {
			s.OnToggleActive += this.SwitchActive;
			s.OnToggleInactive += this.SwitchActive;
		}

		LevelController.OnInitializeLevel += Initialize;
    }
    
    private void OnDisable() {
		foreach (Switch s in this.mySwitches) {
			s.OnToggleActive -= this.SwitchActive;
			s.OnToggleInactive -= this.SwitchActive;
		}
		
		LevelController.OnInitializeLevel -= Initialize;
    }
}
