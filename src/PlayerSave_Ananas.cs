/*
 * Holds the serialized player state: collectable counts, SaveType lists per scene, unlocks, UI
 * layout, lives, settings, visited scenes, per-scene collectable counts and discovered map areas.
 * Initialize snapshots these from whichever game singletons currently exist. The copy constructor
 * deep-copies another instance so the result shares no collections with its source. The add and
 * unlock methods ignore entries already present, and properties have private setters, so outside
 * code changes state only through these methods.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;

[System.Serializable]
public class PlayerSave_Ananas : PlayerSave_Base
{
    public Dictionary<CollectableType, int>                 collectables    { get; private set; }
    public Dictionary<SceneType, List<SaveType>>            saveTypes       { get; private set; }
    public List<UnlockBlockType>                            unlockedTypes   { get; private set; }
    /// <summary>
    /// Keyed by UI element; each list holds x, y and scale in that order, as written by Initialize.
    /// </summary>
    private Dictionary<UIPositionSave, List<float>>         uiPositions;

    public int      nLives                  { get; private set; }
    public bool     enableMusic             { get; private set; }
    public SceneType lastSceneVisited       { get; private set; }
    public List<SceneType> visitedScenes    { get; private set; }
    public Dictionary<SceneType, KeyValuePair<int, int>> collectableProgress { get; private set; }
    public Localization localization        { get; private set; }
    public List<SimpleSaveType> simpleSaves { get; private set; }
    public Dictionary<SceneType, List<int>> mapDiscoveryProgress { get; private set; }
    public bool     potatoMode              { get; private set; }
    public float    masterVolume            { get; private set; }

    public PlayerSave_Ananas()
    {
        collectables            = new Dictionary<CollectableType, int>();
        saveTypes               = new Dictionary<SceneType, List<SaveType>>();
        unlockedTypes           = new List<UnlockBlockType>();
        uiPositions             = new Dictionary<UIPositionSave, List<float>>();
        // Defaults for a new game: three lives, music on, English, full volume, starting at the
        // Intro scene.
        nLives                  = 3;
        enableMusic             = true;
        lastSceneVisited        = SceneType.Intro;
        visitedScenes           = new List<SceneType>();
        collectableProgress     = new Dictionary<SceneType, KeyValuePair<int, int>>();
        localization            = Localization.English;
        simpleSaves             = new List<SimpleSaveType>();
        mapDiscoveryProgress    = new Dictionary<SceneType, List<int>>();
        potatoMode              = false;
        masterVolume            = 1f;
    }

    /// <summary>
    /// Deep copy: each collection and nested list is rebuilt, so edits to one save never reach the
    /// other.
    /// </summary>
    public PlayerSave_Ananas(PlayerSave_Ananas ps) : base(ps)
    {
        collectables = new Dictionary<CollectableType, int>();
        foreach (KeyValuePair<CollectableType, int> kvp in ps.collectables)
        {
            collectables[kvp.Key] = kvp.Value;
        }

        saveTypes = new Dictionary<SceneType, List<SaveType>>();
        foreach (KeyValuePair<SceneType, List<SaveType>> kvp in ps.saveTypes)
        {
            saveTypes[kvp.Key] = new List<SaveType>();

            foreach (SaveType st in kvp.Value)
            {
                saveTypes[kvp.Key].Add(st);
            }
        }

        unlockedTypes = new List<UnlockBlockType>();
        foreach (UnlockBlockType ubt in ps.unlockedTypes)
        {
            unlockedTypes.Add(ubt);
        }

        uiPositions = new Dictionary<UIPositionSave, List<float>>();
        // A null source collection here becomes an empty one.
        if (ps.uiPositions != null)
        {
            foreach (KeyValuePair<UIPositionSave, List<float>> kvp in ps.uiPositions)
            {
                uiPositions[kvp.Key] = new List<float>(kvp.Value);
            }
        }

        simpleSaves = new List<SimpleSaveType>(ps.simpleSaves);
        nLives = ps.nLives;
        enableMusic = ps.enableMusic;
        lastSceneVisited = ps.lastSceneVisited;

        if (ps.visitedScenes != null)
        {
            visitedScenes = new List<SceneType>(ps.visitedScenes);
        }
        else
        {
            visitedScenes = new List<SceneType>();
        }
        
        collectableProgress = new Dictionary<SceneType, KeyValuePair<int, int>>();
        if (ps.collectableProgress != null)
        {
            collectableProgress = new Dictionary<SceneType, KeyValuePair<int, int>>();

            foreach (KeyValuePair<SceneType, KeyValuePair<int, int>> kvp in ps.collectableProgress)
            {
                collectableProgress[kvp.Key] = new KeyValuePair<int, int>(kvp.Value.Key, kvp.Value.Value);
            }
        }

        localization = ps.localization;

        mapDiscoveryProgress = new Dictionary<SceneType, List<int>>();
        if (ps.mapDiscoveryProgress != null)
        {
            foreach (KeyValuePair<SceneType, List<int>> kvp in ps.mapDiscoveryProgress)
            {
                mapDiscoveryProgress[kvp.Key] = new List<int>();
                for (int i = 0; i < kvp.Value.Count; i++)
                {
                    mapDiscoveryProgress[kvp.Key].Add(kvp.Value[i]);
                }
            }
        }

        potatoMode = ps.potatoMode;
        masterVolume = ps.masterVolume;
    }

    /// <summary>
    /// Builds an Ananas save from any base save: base fields come from ps, and every field of this
    /// class starts at the new-game defaults.
    /// </summary>
    public PlayerSave_Ananas(PlayerSave_Base ps) : base(ps)
    {
        collectables            = new Dictionary<CollectableType, int>();
        saveTypes               = new Dictionary<SceneType, List<SaveType>>();
        unlockedTypes           = new List<UnlockBlockType>();
        uiPositions             = new Dictionary<UIPositionSave, List<float>>();
        nLives                  = 3;
        enableMusic             = true;
        simpleSaves             = new List<SimpleSaveType>();
        lastSceneVisited        = SceneType.Intro;
        visitedScenes           = new List<SceneType>();
        collectableProgress     = new Dictionary<SceneType, KeyValuePair<int, int>>();
        localization            = Localization.English;
        mapDiscoveryProgress    = new Dictionary<SceneType, List<int>>();
        potatoMode              = false;
        masterVolume            = 1f;
    }

    /// <summary>
    /// Clears game progress but keeps settings: music, localization, master volume, potato mode and
    /// UI positions survive.
    /// </summary>
    public override void Reset()
    {
        base.Reset();

        collectables.Clear();
        saveTypes.Clear();
        unlockedTypes.Clear();
        simpleSaves.Clear();
        nLives              = 3;
        lastSceneVisited    = SceneType.Intro;
        visitedScenes.Clear();
        collectableProgress.Clear();
        mapDiscoveryProgress.Clear();
    }

    public override bool Initialize()
    {
        // Base fields are captured first; each block below overwrites its field only when its
        // source singleton exists, otherwise the previous value stays.
        bool isInitialized = base.Initialize();

        if (PlayerCollectables.me != null)
        {
            // Rebuilt rather than shared, so later changes to the live collectables do not alter
            // this save.
            collectables = new Dictionary<CollectableType, int>();
            foreach (KeyValuePair<CollectableType, int> kvp in PlayerCollectables.me.collectables)
            {
                collectables[kvp.Key] = kvp.Value;
            }
        }

        if (PlayerSaveHandler.me != null)
        {
            saveTypes = new Dictionary<SceneType, List<SaveType>>();
            foreach (KeyValuePair<SceneType, List<SaveType>> kvp in PlayerSaveHandler.me.saveTypes)
            {
                saveTypes[kvp.Key] = new List<SaveType>();

                foreach (SaveType st in kvp.Value)
                {
                    saveTypes[kvp.Key].Add(st);
                }
            }
        }

        if (PlayerResources.me != null)
        {
            // Lives are held as a float gauge, so the value is rounded: 2.9999 becomes 3.
            nLives = Mathf.RoundToInt(PlayerResources.me.GetValue(ResourceType.Lives));
        }

        if (SoundController.me != null)
        {
            masterVolume = SoundController.me.GetMasterVolume();
        }

        if (UnlockController.me != null)
        {
            unlockedTypes = new List<UnlockBlockType>();
            foreach (UnlockBlockType ubt in UnlockController.me.unlockedTypes)
            {
                unlockedTypes.Add(ubt);
            }
        }

        if (UI_Positioning.me != null)
        {
            uiPositions = new Dictionary<UIPositionSave, List<float>>();
            foreach (UI_Position uip in UI_Positioning.me.uiPositions)
            {
                // The order x, y, scale is what GetUIPosition returns to callers.
                List<float> newPos = new List<float>() { uip.x, uip.y, uip.scale };
                uiPositions[uip.uiPositionSave] = newPos;
            }
        }

        if (LevelController.me != null)
        {
            lastSceneVisited = LevelController.me.sceneType;

            // Records (collected, total) for the current scene only; entries for other scenes stay
            // as they were.
            collectableProgress[LevelController.me.sceneType] = new KeyValuePair<int, int>(LevelController.me.nCollectablesCollected, LevelController.me.nCollectablesTotal);
        }

        // Copied on every call, with no presence check.
        potatoMode = SV.potatoMode;

        return isInitialized;
    }

    public override PlayerSave ConvertToPlayerSave()
    {
        // Goes through the PlayerSave constructor into the deep-copy constructor, so the returned
        // save shares no collections with this one.
        return new PlayerSave(this);
    }
    
    public List<float> GetUIPosition(UIPositionSave uiPositionSave)
    {
        if (this.uiPositions == null || !this.uiPositions.ContainsKey(uiPositionSave))
        {
            // An unknown key gives an empty list, so callers must check Count before reading x, y
            // and scale.
            return new List<float>();
        }

        // Returns the stored list itself, so changes to it change the save.
        return this.uiPositions[uiPositionSave];
    }

    public void EnableMusic(bool enabled = true)
    {
        this.enableMusic = enabled;
    }

    private bool IsSaveSceneType(SceneType sceneType)
    {
        // Tutorial, menu, intro and outro scenes are never recorded as visited.
        return sceneType != SceneType.TutorialLevel && sceneType != SceneType.MainMenu && sceneType != SceneType.Intro && sceneType != SceneType.Outro;
    }
    public void AddVisitedScene(SceneType sceneType)
    {
        // Non-save scenes and scenes already listed are ignored, so each scene appears at most
        // once.
        if (!IsSaveSceneType(sceneType) || visitedScenes.Contains(sceneType))
        {
            return;
        }

        visitedScenes.Add(sceneType);
    }

    public void SetLocalization(Localization _localization)
    {
        this.localization = _localization;
    }

    public void AddSimpleSaveType(SimpleSaveType simpleSaveType)
    {
        // Each simple save is stored at most once.
        if (!simpleSaves.Contains(simpleSaveType))
        {
            simpleSaves.Add(simpleSaveType);
        }
    }

    public bool HasSimpleSave(SimpleSaveType simpleSaveType)
    {
        // A null list reads as not saved.
        return simpleSaves != null && simpleSaves.Contains(simpleSaveType);
    }

    public bool HasUnlockedMapArea(SceneType sceneType, int index)
    {
        // False when the scene has no entry yet.
        return mapDiscoveryProgress != null && mapDiscoveryProgress.ContainsKey(sceneType) && mapDiscoveryProgress[sceneType].Contains(index);
    }

    public void UnlockMapArea(SceneType sceneType, int index)
    {
        if (mapDiscoveryProgress == null)
        {
            return;
        }

        if (!mapDiscoveryProgress.ContainsKey(sceneType))
        {
            // Creates the scene's list on the first unlock.
            mapDiscoveryProgress[sceneType] = new List<int>();
        }
        
        // Each index is stored once per scene.
        if (mapDiscoveryProgress[sceneType].Contains(index))
        {
            return;
        }

        mapDiscoveryProgress[sceneType].Add(index);
    }
}
