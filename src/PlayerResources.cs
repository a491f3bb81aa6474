/*
 * Owns the player's set of gauges as a scene singleton: Awake builds one PlayerResource per
 * ResourceType from the static tuning values, and Update, unless the menu is frozen, runs each
 * gauge's grounded check, regeneration and UI push every frame. Other scripts reach a gauge
 * through me by ResourceType, and each type-keyed method does nothing or returns false or 0 when
 * that type is missing. The Calculate methods recompute maximums and regeneration from collected
 * upgrades. SetCharacterValues applies the HP gauge that matches the active character to the
 * player components.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerResources : MonoBehaviour
{
    /* ----------
     * VARIABLES
     * ---------- */

    public static float hp_BaseValue = 5f;
    /// <summary>
    /// Static tuning values are read when the gauges are built and again by the Calculate methods;
    /// HP and X1_HP share hp_BaseValue and hp_ValueUP.
    /// </summary>
    public static float hp_ValueUP   = 0.5f;
    
    public static float timeFreeze_BaseEnergy       = 100;
    public static float timeFreeze_EnergyUp         = 5f;
    public static float timeFreeze_Drain            = 10f; // see TimeFreezer
    public static float timeFreeze_Regeneration     = 20f;
    public static float timeFreeze_RegenerationUp   = 2f;
    public static float timeFreeze_RegenerationCD   = 1f;

    public static float shrink_BaseEnergy       = 50;
    public static float shrink_EnergyUp         = 5f;
    public static float shrink_Drain            = 10f; // see ShrinkController
    public static float shrink_Regeneration     = 20f;
    public static float shrink_RegenerationUp   = 2f;
    public static float shrink_RegenerationCD   = 1f;

    /// <summary>
    /// One gauge per ResourceType; it stays null on a second instance whose Awake returned early,
    /// which the null checks below guard against.
    /// </summary>
    private Dictionary<ResourceType, PlayerResource> resources;

    public static PlayerResources me;

    /* --------
     * METHODS
     * -------- */

    private void Awake()
    {
        // A later instance leaves me pointing at the first and never builds its own dictionary.
        if (me != null)
        {
            return;
        }

        me = this;

        resources = new Dictionary<ResourceType, PlayerResource>();

        PlayerResource res = new PlayerResource(ResourceType.JetFuel, 100f, 20f, 10f, 1f);
        // Jet fuel refills only after the player has touched ground since the last drain.
        res.requiresGrounded = true;
        resources[res.resourceType] = res;

        res = new PlayerResource(ResourceType.TimeFreeze, PlayerResources.timeFreeze_BaseEnergy, PlayerResources.timeFreeze_Drain, PlayerResources.timeFreeze_Regeneration, PlayerResources.timeFreeze_RegenerationCD);
        res.useUnscaledTime = true; // Otherwise will regenerate with normal time speed
        resources[res.resourceType] = res;

        // Drain and regeneration of zero make Regenerate return at once, so HP changes only
        // through explicit value calls.
        res = new PlayerResource(ResourceType.HP, PlayerResources.hp_BaseValue, 0f, 0f);
        resources[res.resourceType] = res;

        // Starts at 99 * (3 / 99), about 3 lives, out of a cap of 99.
        res = new PlayerResource(ResourceType.Lives, 99f, 0f, 0f, 1f, 3f / 99f);
        res.SetMinimum(-1); // to allow updating possible lives ( -1 = infinite)
        resources[res.resourceType] = res;

        // When no Player exists for longer time
        // UI will show progress bar until loading is done
        res = new PlayerResource(ResourceType.LoadingProgress, 1f, 0f, 0f, 1f, 0f);
        resources[res.resourceType] = res;

        res = new PlayerResource(ResourceType.X1_HP, PlayerResources.hp_BaseValue, 0f, 0f);
        resources[res.resourceType] = res;

        // A one-unit gauge that never drains by itself and refills at 1 per second after the
        // time-freeze cooldown; its maximum later grows with upgrades.
        res = new PlayerResource(ResourceType.X1_TimeFreeze, 1f, 0f, 1f, PlayerResources.timeFreeze_RegenerationCD);
        resources[res.resourceType] = res;

        res = new PlayerResource(ResourceType.X1_Shrink, PlayerResources.shrink_BaseEnergy, PlayerResources.shrink_Drain, PlayerResources.shrink_Regeneration, PlayerResources.shrink_RegenerationCD);
        resources[res.resourceType] = res;
    }

    private void Start()
    {
        // Pushes initial values once; this also runs one grounded check and one regeneration step.
        UpdateAllUIs();
    }
    
    private void Update()
    {
        // Don't update resource UIs when menu frozen
        if (TimeFreezer.me == null || TimeFreezer.me.isMenuFrozen)
        {
            // Returning here also halts regeneration, which runs inside UpdateAllUIs, and skips it
            // entirely while no TimeFreezer exists.
            return;
        }

        UpdateAllUIs();
    }

    public void UpdateAllUIs()
    {
        if (resources == null)
        {
            return;
        }

        foreach (PlayerResource res in resources.Values)
        {
            // Grounded state is recorded before Regenerate so a gauge that requires grounding can
            // refill on the same frame the player lands.
            res.MyUpdate();
            res.Regenerate();
            res.UpdateUI();
        }
    }

    // Updates only specific UI
    public void UpdateUI(ResourceType resourceType)
    {
        if (resources == null || !resources.ContainsKey(resourceType))
        {
            return;
        }

        resources[resourceType].UpdateUI();
    }

    public void ForceUpdates()
    {
        // Marks every gauge dirty; the next UpdateAllUIs pushes them all.
        foreach (PlayerResource res in resources.Values)
        {
            res.ForceUpdate();
        }
    }

    public bool HasResource(ResourceType resourceType, float minThreshold = 0f, bool allowEqual = false)
    {
        if (resources == null || !resources.ContainsKey(resourceType))
        {
            return false;
        }

        return resources[resourceType].HasResource(minThreshold, allowEqual);
    }

    public float GetValue(ResourceType resourceType)
    {
        if (resources == null || !resources.ContainsKey(resourceType))
        {
            return 0;
        }

        return resources[resourceType].current;
    }

    public float GetMaxValue(ResourceType resourceType)
    {
        if (resources == null || !resources.ContainsKey(resourceType))
        {
            return 0;
        }

        return resources[resourceType].maximum;
    }

    public void Drain(ResourceType resourceType)
    {
        if (resources == null || !resources.ContainsKey(resourceType))
        {
            return;
        }

        resources[resourceType].Drain();
    }

    public void ChangeValue(ResourceType resourceType, float f, bool relative = false)
    {
        if (resources == null || !resources.ContainsKey(resourceType))
        {
            return;
        }

        resources[resourceType].ChangeValue(f, relative);
    }

    public void SetValue(ResourceType resourceType, float f, bool relative = false)
    {
        if (resources == null || !resources.ContainsKey(resourceType))
        {
            return;
        }

        resources[resourceType].SetValue(f, relative);
    }

    // Updates maximum, drain and regenerate values for a resourceType
    /*
     * REMEMBER TO UPDATE THIS
     * WHEN ADDING NEW RESOURCES
     */
    public void CalculateValues(ResourceType resourceType, bool restoreMaxValue = false)
    {
        // Types without a case below, such as JetFuel, Lives and LoadingProgress, are changed only
        // when restoreMaxValue is set.
        if (!resources.ContainsKey(resourceType))
        {
            return;
        }

        if (resourceType == ResourceType.TimeFreeze)
        {
            CalculateTimeFreezeValues();
        }
        else if (resourceType == ResourceType.X1_TimeFreeze)
        {
            CalculateX1TimeFreezeValues();
        }
        else if (resourceType == ResourceType.HP)
        {
            CalculateHPValues();
        }
        else if (resourceType == ResourceType.X1_HP)
        {
            CalculateX1HPValues();
        }
        else if (resourceType == ResourceType.X1_Shrink)
        {
            CalculateX1ShrinkValues();
        }

        // Refilling comes after recomputing, so the gauge fills to the new maximum.
        if (restoreMaxValue)
        {
            resources[resourceType].RestoreMaxValue();
        }
    }

    // Called after changing character in-game
    public void SetCharacterValues()
    {
        if (PlayerCharacter.me == null)
        {
            return;
        }

        // Character = Michael
        if (!PlayerCharacter.me.isBotdy)
        {
            // Uses the HP gauge's maximum and grants shooting and time freezing from owned
            // collectables.
            PlayerCharacter.me.SetMaxHP(resources[ResourceType.HP].maximum);
            PlayerShooter.me.SetShotUpgradeLevel();
            PlayerShooter.me.ToggleShooting(PlayerCollectables.me.HasCollectable(CollectableType.LaserPistol));
            PlayerMovement.me.ToggleCanFreezeTime(PlayerCollectables.me.HasCollectable(CollectableType.TimeFreezer));
        }

        // Character = X1
        else
        {
            // This branch reads X1_HP, turns shooting off, gates time freezing and shrinking on
            // the X1 collectables, then recalculates the tackle radius.
            PlayerCharacter.me.SetMaxHP(resources[ResourceType.X1_HP].maximum);
            PlayerShooter.me.ToggleShooting(false);
            PlayerMovement.me.ToggleCanFreezeTime(PlayerCollectables.me.HasCollectable(CollectableType.X1_TimeFreezer));
            PlayerShrinker.me.SetCanShrink(PlayerCollectables.me != null && PlayerCollectables.me.HasCollectable(CollectableType.X1_Shrinker));

            PlayerMovement.me.CalculateTackleRadius();
        }
    }

    private void CalculateHPValues()
    {
        PlayerResource res  = resources[ResourceType.HP];
        float c             = res.current;
        float m             = res.maximum;
        float d             = res.drain;
        float r             = res.regeneration;
        float rcd           = res.regenerationCD;

        if (PlayerCollectables.me != null)
        {
            // Maximum is the base plus one step per upgrade: 5 + 0.5 * 2 HPUp gives 6. Current is
            // carried over unchanged, so CalculateValues with restoreMaxValue is what fills it.
            m = PlayerResources.hp_BaseValue + PlayerResources.hp_ValueUP * PlayerCollectables.me.GetNCollectables(CollectableType.HPUp);
        }

        res.SetValues(c, m, d, r, rcd);
    }

    private void CalculateX1HPValues()
    {
        PlayerResource res  = resources[ResourceType.X1_HP];
        float c             = res.current;
        float m             = res.maximum;
        float d             = res.drain;
        float r             = res.regeneration;
        float rcd           = res.regenerationCD;

        if (PlayerCollectables.me != null)
        {
            // Same formula as HP, counting X1_HPUp.
            m = PlayerResources.hp_BaseValue + PlayerResources.hp_ValueUP * PlayerCollectables.me.GetNCollectables(CollectableType.X1_HPUp);
        }

        res.SetValues(c, m, d, r, rcd);
    }

    private void CalculateTimeFreezeValues()
    {
        PlayerResource res  = resources[ResourceType.TimeFreeze];
        float c             = res.current;
        float m             = res.maximum;
        float d             = res.drain; // not implemented (relies on time)
        float r             = res.regeneration;
        float rcd           = res.regenerationCD; // not implemented, see PlayerShooter

        if (PlayerCollectables.me != null)
        {
            // Example: 2 energy upgrades and 3 regeneration upgrades give maximum 100 + 5 * 2 =
            // 110 and regeneration 20 + 2 * 3 = 26 per second.
            m = PlayerResources.timeFreeze_BaseEnergy       + PlayerResources.timeFreeze_EnergyUp       * PlayerCollectables.me.GetNCollectables(CollectableType.TimeFreezer_EnergyUp);
            r = PlayerResources.timeFreeze_Regeneration     + PlayerResources.timeFreeze_RegenerationUp * PlayerCollectables.me.GetNCollectables(CollectableType.TimeFreezer_RegenerationUp);
        }

        res.SetValues(c, m, d, r, rcd);
    }

    private void CalculateX1TimeFreezeValues()
    {
        PlayerResource res  = resources[ResourceType.X1_TimeFreeze];
        float c             = res.current;
        float m             = res.maximum;
        float d             = res.drain; // not implemented (relies on time)
        float r             = res.regeneration;
        float rcd           = res.regenerationCD; // not implemented, see PlayerShooter

        if (PlayerCollectables.me != null)
        {
            // Each upgrade adds one unit: 2 upgrades give maximum 3.
            m = 1 + PlayerCollectables.me.GetNCollectables(CollectableType.X1_TimeFreezer_EnergyUp);
        }

        res.SetValues(c, m, d, r, rcd);
    }

    private void CalculateX1ShrinkValues()
    {
        PlayerResource res  = resources[ResourceType.X1_Shrink];
        float c             = res.current;
        float m             = res.maximum;
        float d             = res.drain; // not implemented (relies on time)
        float r             = res.regeneration;
        float rcd           = res.regenerationCD; // not implemented, see PlayerShooter

        // Writes back the current values unchanged, which only marks the gauge's UI dirty.
        res.SetValues(c, m, d, r, rcd);
    }
}
