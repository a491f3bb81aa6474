/*
 * Keeps a count of each collectable type the player holds and applies what each type unlocks,
 * reached through the static instance me. AddCollectable updates the count and enables shooter or
 * movement abilities. On a first pickup it also shows localized messages, recalculates resources
 * and saves the game. Initialize rebuilds the counts from a save by replaying AddCollectable with
 * firstTime false, so abilities come back without messages or saves. It then recalculates all
 * resources and health in a fixed order. Reads go through GetNCollectables, which treats an absent
 * type as zero.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerCollectables : MonoBehaviour {
    /// <summary>
    /// The first instance to run Awake claims this, and any later instance leaves it pointing at
    /// the first.
    /// </summary>
    public static PlayerCollectables me;
    public GameObject pickupEffect;
    /// <summary>
    /// The setter is private, so only Awake and Initialize replace the dictionary; AddCollectable
    /// changes its entries.
    /// </summary>
    public Dictionary<CollectableType ,int> collectables {get; private set;}
    #region standard
    private void Awake() {
        // A later instance returns here, which leaves its own collectables null and its pickup
        // effect as it was.
        if (me != null)
            return;

        me = this;        
        collectables = new Dictionary<CollectableType ,int>();
        // The effect starts hidden, so that PickUpEffect's off-then-on toggle shows it.
        pickupEffect.SetActive(false);
    }
    #endregion
    
    #region collectables
    // Get
    public int GetNCollectables(CollectableType collectableType) {
        // This covers an instance whose Awake returned early and so has no dictionary.
        if (collectables == null)
            return 0;
        if (!collectables.ContainsKey(collectableType))
            return 0;    

        return collectables[collectableType];
    }
    public bool HasCollectable(CollectableType collectableType, int threshold = 0) {
        // The comparison is strict, so the default threshold of 0 needs at least one item, and a
        // threshold of 2 needs a count of 3.
        return GetNCollectables(collectableType) > threshold;
    }

    // Set
    public void AddCollectable(CollectableType collectableType, int n = 1, bool firstTime = true) {
        // The first add of a type stores n, and later adds sum onto it: a count of 2 plus n = 1
        // gives 3. n is not checked, so a negative n lowers the count.
        if (!collectables.ContainsKey(collectableType))
            collectables[collectableType] = n;
        else
            collectables[collectableType] = collectables[collectableType] + n;

            
        // Unlock shooting
        if (collectableType == CollectableType.LaserPistol)
            PlayerShooter.me.ToggleShooting(true);

        // Unlock time freeze
        if (collectableType == CollectableType.TimeFreezer)
            PlayerMovement.me.ToggleCanFreezeTime(true);

        // The count is already updated above when this runs, and it runs on every add, including
        // during loading.
        if (collectableType == CollectableType.ShotUpgrade)
            PlayerShooter.me.SetShotUpgradeLevel();


        // First time actions
        if (firstTime) {
            // Initialize passes false here, so loading shows no messages, skips the per-upgrade
            // recalculations and does not save.
            FirstTimeActions(collectableType, n);
            // The save comes after the count and the first-time effects have been applied.
            PlayerSaveHandler.me.SaveGame(1f);
        }
    }

    public void Initialize(PlayerSave ps) {
        // A new dictionary means the saved counts replace the current ones instead of adding to
        // them.
        collectables = new Dictionary<CollectableType ,int>();
        foreach(var kv in ps.collectables) {
            AddCollectable(kv.Key, kv.Value, false);
        }

        // These recalculations run once, after every count is loaded, because the replay above
        // skips the FirstTimeActions branches that would otherwise recalculate them.
        PlayerResources.me.CalculateValues(ResourceType.TimeFreeze, true);
        PlayerResources.me.CalculateValues(ResourceType.HP, false);

        PlayerResources.me.CalculateValues(ResourceType.X1_TimeFreeze, true);
        PlayerResources.me.CalculateValues(ResourceType.X1_Shrink, true);
        PlayerResources.me.CalculateValues(ResourceType.X1_HP, false);

        // Character values are applied before health is restored, so the refill follows the
        // recalculated resources.
        PlayerResources.me.SetCharacterValues();
        PlayerCharacter.me.RestoreFullHealth(false);

        // Has to be run after the above to give proper values
        PlayerResources.me.ForceUpdates();
    }

    /// <summary>
    /// Applies the one-off effects of a type that was just added. Only the BonusLife branch uses n,
    /// and any type not listed here does nothing.
    /// </summary>
    private void FirstTimeActions(CollectableType collectableType, int n) {
        if (collectableType == CollectableType.LaserPistol) {
            string text = StringDatabase.me.GetLocalizedText(StringType.Found_LaserGun_Text_1, "You found a laser gun adapter!");
            text = text + "\n\n";
            // The second part of the message is chosen by SV.isMobile, giving touch or mouse
            // instructions.
            if (SV.isMobile)
                text = text + StringDatabase.me.GetLocalizedText(StringType.Found_LaserGun_Text_2_Mobile, "Touch the screen to shoot it.");
            else
                text = text + StringDatabase.me.GetLocalizedText(StringType.Found_LaserGun_Text_2_PC, "Click anywhere on the screen to shoot it.");
            
            string title = StringDatabase.me.GetLocalizedText(StringType.Found_LaserGun_Title, "Laser gun");

            UI_Messages.me.SetMessage(title, text);
        }
        else if (collectableType == CollectableType.TimeFreezer) {
            string text1 = StringDatabase.me.GetLocalizedText(StringType.Found_TimeFreeze_Text_1, "You found a time freeze adapter!");
            text1 = text1 + "\n\n";
            if (SV.isMobile)
                text1 = text1 + StringDatabase.me.GetLocalizedText(StringType.Found_TimeFreeze_Text_2_Mobile, "Press <i>the button</i> to enable or disable it.\nWhile enabled, you can draw a path on your screen, which you will fly along after ending the freeze.\n\nWhile flying you are invulnerable and damage enemies.");
            else
                text1 = text1 + StringDatabase.me.GetLocalizedText(StringType.Found_TimeFreeze_Text_2_PC, "Press <i>Q</i> to enable or disable it.\nWhile enabled, you can draw a path on your screen with your <i>Left Mouse Button</i>, which you will fly along after ending the freeze.\n\nWhile flying you are invulnerable and damage enemies.");
            
            string text2 = StringDatabase.me.GetLocalizedText(StringType.Found_TimeFreeze_Text_3, "Keep an eye on your energy bar though. If it is empty, the freeze will stop.\n\nAfter a little while the energy will regenerate automatically.");

            string title = StringDatabase.me.GetLocalizedText(StringType.Found_TimeFreeze_Title, "Time Freeze");

            // The first text goes in with the title through SetMessage, and the energy-bar note
            // follows through AddMessage.
            UI_Messages.me.SetMessage(title, text1);
            UI_Messages.me.AddMessage(text2);
        }
        else if (collectableType == CollectableType.TimeFreezer_EnergyUp) {
            // The upgrade changes the time freeze resource at once for a live pickup; on load,
            // Initialize recalculates it instead.
            PlayerResources.me.CalculateValues(ResourceType.TimeFreeze, false);
            string title = StringDatabase.me.GetLocalizedText(StringType.Found_TimeFreeze_EnergyUpgrade_Title, "Time Freeze - Energy Upgrade");
            string text = StringDatabase.me.GetLocalizedText(StringType.Found_TimeFreeze_EnergyUpgrade_Text_1, "The energy of your Time Freezer has been increased slightly.\n\nYou can now freeze the time longer and draw a longer path.");
            UI_Messages.me.SetMessage(title, text);
        }
        else if (collectableType == CollectableType.TimeFreezer_RegenerationUp) {
            PlayerResources.me.CalculateValues(ResourceType.TimeFreeze, false);
            string title = StringDatabase.me.GetLocalizedText(StringType.Found_TimeFreeze_RegenerationUpgrade_Title, "Time Freeze - Regeneration Upgrade");
            string text = StringDatabase.me.GetLocalizedText(StringType.Found_TimeFreeze_RegenerationUpgrade_Text_1, "The energy regeneration of your Time Freezer has been increased slightly.");
            UI_Messages.me.SetMessage(title, text);
        }
        else if (collectableType == CollectableType.HPUp || collectableType == CollectableType.X1_HPUp) {
            // Both armor types share the same message and differ only in which HP resource they
            // recalculate.
            if (collectableType == CollectableType.HPUp)
                PlayerResources.me.CalculateValues(ResourceType.HP, false);
            else 
                PlayerResources.me.CalculateValues(ResourceType.X1_HP, false);
            
            string title = StringDatabase.me.GetLocalizedText(StringType.Found_ArmorUpgrade_Title, "Armor Upgrade");
            string text = StringDatabase.me.GetLocalizedText(StringType.Found_ArmorUpgrade_Text_1, "Your armor has been upgraded.\nYou can take additional hits before being destroyed.");
            UI_Messages.me.SetMessage(title, text);

            // The new values are pushed to the character and health is refilled, so the extra hits
            // count straight away.
            PlayerResources.me.SetCharacterValues();
            PlayerCharacter.me.RestoreFullHealth(false);
        }
        else if (collectableType == CollectableType.BonusLife) {
            
            // Lives are changed by n only on a first pickup; loading a save does not add them
            // again.
            PlayerResources.me.ChangeValue(ResourceType.Lives, n, false);
        }
        else if (collectableType == CollectableType.Battery) {
            string title = StringDatabase.me.GetLocalizedText(StringType.Found_Battery_Title, "Battery");
            string text1 = StringDatabase.me.GetLocalizedText(StringType.Found_Battery_Text_1, "You have found a battery.");
            text1 = text1 + "\n\n";
            
            if (SV.isMobile)
                text1 = text1 + StringDatabase.me.GetLocalizedText(StringType.Found_Battery_Text_2_Mobile, "You can now use your <i>magnetic fork</i> on special objects by pressing and holding them.");
            else
                text1 = text1 + StringDatabase.me.GetLocalizedText(StringType.Found_Battery_Text_2_PC, "You can now use your <i>magnetic fork</i> on special objects by clicking and holding on them.");
            
            UI_Messages.me.SetMessage(title, text1);
        }
        else if (collectableType == CollectableType.ShotUpgrade) {
            string title = StringDatabase.me.GetLocalizedText(StringType.Found_ShotUpgrade_Title, "Laser gun upgrade");
            string text = StringDatabase.me.GetLocalizedText(StringType.Found_ShotUpgrade_Text_1, "Your laser gun adapter has been upgraded and is now able to shoot improved projectiles.");

            if (UI_Messages.me != null)
                UI_Messages.me.SetMessage(title, text);
        }
        else if (collectableType == CollectableType.X1_TimeFreezer) {
            // Unlike TimeFreezer, which is unlocked in AddCollectable on every add, this type
            // enables freezing only here, and it shows no message.
            PlayerMovement.me.ToggleCanFreezeTime(true);
            // Unlock tackle targets
            PlayerMovement.me.RunRefreshTackleTargets();
        }
        else if (collectableType == CollectableType.X1_TimeFreezer_EnergyUp) {
            PlayerResources.me.CalculateValues(ResourceType.X1_TimeFreeze, false);
        }
        else if (collectableType == CollectableType.X1_TimeFreezer_RadiusUp) {
            PlayerMovement.me.CalculateTackleRadius();
        }
        else if (collectableType == CollectableType.X1_Shrinker) {
            PlayerShrinker.me.SetCanShrink(true);
        }
    }
    #endregion

    public void PickUpEffect() {
        // Deactivating first lets a pickup that comes while the effect is still active enable it
        // afresh.
        pickupEffect.SetActive(false);
        pickupEffect.SetActive(true);
    }
}
