/*
 * Holds the unlocked block types for the running game, reached through the static me. Unlock adds
 * a type only once and raises OnSwitch so listeners re-check, then saves unless firstTime is
 * false. Initialize rebuilds the list from a PlayerSave without saving.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UnlockController : MonoBehaviour 
{  
    // Nested types
    //
    // Public Delegates
    //
    public delegate void SwitchAction();
    
    // Fields
    public static UnlockController me;

    // Events
    public static event SwitchAction OnSwitch;

    // Properties
    public List<UnlockBlockType> unlockedTypes
    {
        get;
        private set;
    }

    // Methods
    //
    // Private Methods
    //
    private void Awake()
    {
        // Only the first instance sets me and creates the list; a later instance leaves its own
        // unlockedTypes null, so HasUnlocked on it returns false.
        if (!me)
        {
            me = this;
            unlockedTypes = new List<UnlockBlockType>();
        }
    }

    //
    // Public Methods
    //
    public void Unlock(UnlockBlockType blockType, bool firstTime = true)
    {
        if (unlockedTypes.Contains(blockType))
        {
            return;
        }
        unlockedTypes.Add(blockType);
        
        if (OnSwitch != null)
        {
            OnSwitch();
        }
        
        if (firstTime)
        {
            PlayerSaveHandler.me.SaveGame(15f);
        }
    }

    public bool HasUnlocked(UnlockBlockType blockType)
    {
        return unlockedTypes != null && unlockedTypes.Contains(blockType);
    }

    //
    // Save Load
    //
    public void Initialize(PlayerSave ps)
    {
        unlockedTypes = new List<UnlockBlockType>();
        foreach (UnlockBlockType current in ps.unlockedTypes)
        {
            this.Unlock(current, false);
        }
    }
}
