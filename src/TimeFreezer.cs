/*
 * Pauses game time through a list of freeze reasons: the time scale is 0 while any reason is held
 * and 1 when none are. Changes to the Menu and TimeFreezer reasons also set their flags and raise
 * static freeze or unfreeze events. The TimeFreezer reason also toggles a camera effect and four
 * UI buttons. While that freeze runs, Update drains the TimeFreeze resource each frame and ends
 * the freeze once the resource check fails. Awake creates the list, so it must run before any
 * other call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TimeFreezer : MonoBehaviour 
{
    // Nested types
    //
    // Public Delegates
    //
    public delegate void FreezeTimeAction();
    public delegate void MenuFreezeTimeAction();
    public delegate void MenuUnFreezeTimeAction();
    public delegate void UnFreezeTimeAction();
    
    // Fields
    public static TimeFreezer me;
    /// <summary>
    /// ToggleTimeFreeze ignores adding a reason already held and removing one that is absent, so
    /// each reason appears at most once.
    /// </summary>
    private List<FreezeReason> freezeReasons;

    // Events
    public static event FreezeTimeAction OnFreezeTime;
    public static event UnFreezeTimeAction OnUnFreezeTime;
    public static event MenuFreezeTimeAction OnMenuFreezeTime;
    public static event MenuUnFreezeTimeAction OnMenuUnFreezeTime;

    // Properties
    public bool isMenuFrozen
    {
        get;
        private set;
    }

    public bool isFrozen
    {
        get;
        private set;
    }

    // Methods
    //
    // Public Methods
    //
    public bool IsAnyFrozen()
    {
        // The null check lets this be asked before Awake has created the list.
        return this.freezeReasons != null && this.freezeReasons.Count > 0;
    }

    public void RemoveAllFreezes()
    {
        // This resets time and the flags directly, without raising unfreeze events or touching the
        // camera effect and buttons.
        this.freezeReasons.Clear();
        Time.timeScale = 1f;
        this.isFrozen = false;
        this.isMenuFrozen = false;
    }

    public void ToggleTimeFreeze(bool freeze, FreezeReason reason = FreezeReason.TimeFreezer, bool isLineMovement = false)
    {
        // While the menu holds a freeze, only Menu can add a freeze. Removing any reason still
        // goes through.
        if (freeze && this.isMenuFrozen && reason != FreezeReason.Menu)
        {
            return;
        }

        bool _containsFreeze = this.freezeReasons.Contains(reason);
        
        // Example: freezing TimeFreezer while it is already held returns here, so the events and
        // UI updates do not fire twice.
        if (freeze == _containsFreeze)
        {
            return;
        }
        
        if (freeze)
        {
            this.freezeReasons.Add(reason);
        }
        else
        {
            this.freezeReasons.Remove(reason);
        }
        
        // Example: with Menu and TimeFreezer held, removing TimeFreezer leaves one reason, so time
        // stays at 0.
        Time.timeScale = ((this.freezeReasons.Count > 0) ? 0f : 1f);
        
        if (reason == FreezeReason.Menu)
        {
            this.isMenuFrozen = freeze;
            
            if (this.isMenuFrozen && OnMenuFreezeTime != null)
            {
                OnMenuFreezeTime();
            }
            else if (!this.isMenuFrozen && OnMenuUnFreezeTime != null)
            {
                OnMenuUnFreezeTime();
            }
        }
        
        if (reason == FreezeReason.TimeFreezer)
        {
            this.isFrozen = freeze;
            
            // The visual effect is skipped when the freeze comes from line movement, even though
            // time is frozen.
            CameraEffects.me.ToggleTimeFreezeEffect(this.isFrozen && !isLineMovement);
            // Buttons 1, 3, 4 and 5 can be used only while the time freeze is off.
            UI_Positioning.me.ToggleButtonInteractable(1, !this.isFrozen);
            UI_Positioning.me.ToggleButtonInteractable(3, !this.isFrozen);
            UI_Positioning.me.ToggleButtonInteractable(4, !this.isFrozen);
            UI_Positioning.me.ToggleButtonInteractable(5, !this.isFrozen);
            
            if (this.isFrozen && OnFreezeTime != null)
            {
                OnFreezeTime();
            }
            else if (!this.isFrozen && OnUnFreezeTime != null)
            {
                OnUnFreezeTime();
            }
        }
    }

    //
    // Private Methods
    //
    private void Awake()
    {
        if (!me)
        {
            me = this;
            // Only the first instance sets its state and the list.
            isFrozen = false;
            isMenuFrozen = false;
            freezeReasons = new List<FreezeReason>();
        }
    }

    private void Update()
    {
        // Draining happens only during an active TimeFreezer freeze with no menu freeze, no line
        // movement and isBotdy off.
        if (!this.isFrozen || this.isMenuFrozen || PlayerMovement.me.makeLineMovement || PlayerCharacter.me.isBotdy)
        {
            return;
        }
        
        ResourceType resourceType = ResourceType.TimeFreeze;
        if (!PlayerResources.me.HasResource(resourceType, 0f, false))
        {
            // The freeze is ended through ToggleTimeFreeze so that time, the UI buttons, the
            // camera effect and the events are all restored together.
            ToggleTimeFreeze(false, FreezeReason.TimeFreezer, false);
        }
        else
        {
            PlayerResources.me.Drain(resourceType);
        }
    }
}
