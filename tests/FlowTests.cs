// Start screen, save and load, localization, level flow, stage select, tutorial messages, music and sound,
// options, and the rules they rest on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Drives the whole game through World and Engine to check the start screen, the save file on disk,
/// localized texts, level start and exit, stage selection, tutorial messages, audio and options.
/// Each test either calls Level or starts World itself, advances simulated time with Engine.Run,
/// and then inspects singletons such as LevelController.me and PlayerSaveHandler.me, or the file at
/// savePath. Restart clears statics but keeps dataPath, so a second start reads what the first one
/// wrote, and that is how persistence is checked. Before a restart, tests run long enough for any
/// requested save to reach the file.
/// </summary>
public class FlowTests : GameTest
{
    /// <summary>
    /// Save file under this test's own data folder. Tests compare its text before and after an
    /// action to see whether a save was written, and one test plants content here before the game
    /// starts.
    /// </summary>
    string savePath { get { return Path.Combine(dataPath, "Saves", "Data.ananas"); } }

    // The game started and a level loaded through SceneController; build adds objects before the level starts.
    void Level(SceneType scene, Action<GameObject> build = null, float seconds = 8f, bool restart = false)
    {
        // Restart already runs 0.1 s after starting. The plain start gets the same short run, so
        // the singletons exist before LoadScene is called.
        if (restart) Restart();
        else { World.Start(); Engine.Run(0.1f); }
        // Loading through SceneController, not building the scene directly, gives the name banner
        // and the last-visited scene that later checks and Continue rely on.
        SceneController.me.LoadScene(scene);
        // build runs after LoadScene has filled World.scene and before any time passes, so the
        // added objects are present from the start of the level.
        if (build != null) build(World.scene);
        // The default of 8 s covers the intro. Job04 shows that levelIsStarted is still false at
        // 0.5 s and true by 8 s.
        Engine.Run(seconds);
    }

    // The texts CameraEffects has spawned under UI_LifeLost
    static List<string> SpawnedTexts()
    {
        // includeInactive is not passed, so only active banners are read. An empty list means
        // every banner has gone.
        return UI_LifeLost.me.GetComponentsInChildren<SpawnedUIItem>().Select(i => i.myText.text).ToList();
    }

    static float PlayerX { get { return World.player.transform.position.x; } }

    [Fact]
    public void Job01_StartScreenLanguageQuitAndNewGame()
    {
        // Three seconds let the start screen appear before its texts are read.
        World.Start();
        Engine.Run(3f);
        Assert.Contains("New Game", World.VisibleTexts());
        // A fresh save has no progress, so there is nothing to continue and Click returns false.
        Assert.False(World.Click("Continue"));
        // Language steps to the next localization, here from English to Deutsch, and the visible
        // labels are refreshed in the same call.
        Assert.True(World.Click("Language"));
        Assert.Contains("Deutsch", World.VisibleTexts());
        Assert.Contains("Neues Spiel", World.VisibleTexts());
        Assert.True(World.Click("Quit"));
        Assert.True(Engine.quit);     // no further frame runs: Quit itself wrote the save

        // dataPath is kept, so the German choice that Quit wrote is read back and the start screen
        // comes up in German.
        Restart();
        Engine.Run(3f);
        Assert.Contains("Neues Spiel", World.VisibleTexts());
        // Clicking again from Deutsch steps back to English.
        World.Click("Language");
        Assert.Contains("English", World.VisibleTexts());
        Assert.Contains("New Game", World.VisibleTexts());
        Assert.True(World.Click("NewGame"));
        // 2.1 s cover the transition before Intro becomes the active level.
        Engine.Run(2.1f);
        Assert.Equal(SceneType.Intro, LevelController.me.sceneType);
    }

    [Fact]
    public void StartScreen_WithProgress_ContinuesOrWarnsBeforeNewGame()
    {
        // Loading Stage_1_2 makes it the last visited scene. The 1 s run lets the save be written
        // before Restart reads it.
        Level(SceneType.Stage_1_2, null, 1f);
        Restart();
        Engine.Run(3f);
        // With progress saved, Continue can be clicked and returns to the last visited scene.
        Assert.True(World.Click("Continue"));
        Engine.Run(2.1f);
        Assert.Equal(SceneType.Stage_1_2, LevelController.me.sceneType);

        Restart();
        Engine.Run(3f);
        // With progress saved, NewGame first asks for confirmation instead of starting.
        Assert.True(World.Click("NewGame"));
        Assert.Contains("Starting a new game will overwrite your current progress. Are you sure?", World.VisibleTexts());
        // While the dialog is open, the start-screen buttons behind it cannot be clicked.
        Assert.False(World.Click("Continue"));
        Assert.True(World.Click("No"));
        // No closed the dialog, so Yes is gone.
        Assert.False(World.Click("Yes"));
        Assert.True(World.Click("NewGame"));
        Assert.True(World.Click("Yes"));
        // Yes wipes the progress at once: the visited scenes are empty before any frame runs.
        Assert.Empty(PlayerSaveHandler.me.GetVisitedScenes());
        Engine.Run(2.1f);
        Assert.Equal(SceneType.Intro, LevelController.me.sceneType);
    }

    [Fact]
    public void Job02_CollectedProgressSavedAndReadBack_CollectableVanishes()
    {
        // Stage_1_1 holds one collectable, a bonus life, to the right of the spawn.
        Level(SceneType.Stage_1_1);
        // Eight seconds into the level the file exists, so its text serves as a baseline.
        string before = File.ReadAllText(savePath);
        Hold("Horizontal", 2f);
        Assert.Equal(1, LevelController.me.nCollectablesCollected);
        // Collecting asks for a save that is written within the next 1.1 s and changes the file.
        Engine.Run(1.1f);
        Assert.NotEqual(before, File.ReadAllText(savePath));

        Restart();
        // Before any level is loaded, the restarted game already knows the bonus life taken in
        // Stage_1_1 and shows lives raised from 3 to 4.
        Assert.True(PlayerSaveHandler.me.Has(SaveType.BonusLife_1, SceneType.Stage_1_1));
        Assert.Equal(4f, PlayerResources.me.GetValue(ResourceType.Lives));
        SceneController.me.LoadScene(SceneType.Stage_1_1);
        Engine.Run(1f);
        // No Collectable is left in the scene, not even an inactive one, yet the taken item still
        // counts in both the total and the collected tally, so the level reads 1 of 1.
        Assert.Empty(World.scene.GetComponentsInChildren<Collectable>(true));
        Assert.Equal(1, LevelController.me.nCollectablesTotal);
        Assert.Equal(1, LevelController.me.nCollectablesCollected);
    }

    [Fact]
    public void SaveRoundTrip_KeepsEveryKindOfProgress()
    {
        // Loading Stage_1_2 makes it both visited and last visited, and the checks below expect
        // that next to the added Stage_2_1.
        Level(SceneType.Stage_1_2, null, 1f);
        PlayerCollectables.me.AddCollectable(CollectableType.SecurityCard, 2, false);
        PlayerSaveHandler.me.Add(SaveType.LaserPistol, true, SceneType.Stage_2_1);
        UnlockController.me.Unlock(UnlockBlockType.Blue);
        PlayerResources.me.SetValue(ResourceType.Lives, 7f);
        PlayerSaveHandler.me.AddVisitedScene(SceneType.Stage_2_1);
        // From English the next language is Deutsch.
        StringDatabase.me.SwitchToNextLanguage();
        PlayerSaveHandler.me.AddSimpleSaveType(SimpleSaveType.ForceField);
        PlayerSaveHandler.me.UnlockMapArea(SceneType.Stage_1_2, 3);
        SV.potatoMode = true;
        SoundController.me.SetMasterVolume(0.4f);
        MusicFader.me.EnableMusic(false);
        // A delay of 0 writes on the next frame, and Engine.Frame provides that frame before
        // Restart.
        PlayerSaveHandler.me.SaveGame(0f);
        Engine.Frame();

        Restart();
        PlayerSave save = PlayerSaveHandler.me.playerSave;
        Assert.Equal(2, PlayerCollectables.me.GetNCollectables(CollectableType.SecurityCard));
        Assert.True(PlayerSaveHandler.me.Has(SaveType.LaserPistol, SceneType.Stage_2_1));
        Assert.True(UnlockController.me.HasUnlocked(UnlockBlockType.Blue));
        Assert.Equal(7f, PlayerResources.me.GetValue(ResourceType.Lives));
        // Visited scenes come back in the order they were added: Stage_1_2 from the load, then
        // Stage_2_1.
        Assert.Equal(new[] { SceneType.Stage_1_2, SceneType.Stage_2_1 }, PlayerSaveHandler.me.GetVisitedScenes());
        // AddVisitedScene did not move the last visited scene; only the load set it.
        Assert.Equal(SceneType.Stage_1_2, save.lastSceneVisited);
        // Read as 0 collected of 1 in total for Stage_1_2, the same figures the stage list prints
        // as "0 / 1".
        Assert.Equal(new KeyValuePair<int, int>(0, 1), PlayerSaveHandler.me.GetCollectableProgress(SceneType.Stage_1_2));
        Assert.Equal("Deutsch", StringDatabase.me.GetCurrentLocalizationName());
        Assert.True(PlayerSaveHandler.me.HasSimpleSave(SimpleSaveType.ForceField));
        Assert.True(PlayerSaveHandler.me.HasUnlockedMapArea(SceneType.Stage_1_2, 3));
        Assert.True(SV.potatoMode);
        // After loading, the saved master volume is on AudioListener.volume.
        Assert.Equal(0.4f, AudioListener.volume);
        Assert.False(MusicFader.me.enableMusic);
    }

    [Fact]
    public void SaveDelay_WrittenAtTheEarliestAskedTime()
    {
        World.Start();
        Engine.Run(15.1f);      // the start's own requests are written
        string before = File.ReadAllText(savePath);
        World.Click("Language");                // asks for a save within 15 s
        // At 14.8 s after the click the file is untouched, so the write waits for its delay
        // instead of happening at once.
        Engine.Run(14.8f);
        Assert.Equal(before, File.ReadAllText(savePath));
        // Another 0.3 s passes the 15 s mark, and the file changes.
        Engine.Run(0.3f);
        string after15 = File.ReadAllText(savePath);
        Assert.NotEqual(before, after15);

        PlayerSaveHandler.me.SaveGame(15f);
        PlayerSaveHandler.me.SaveGame(0f);      // an earlier request wins
        PlayerSaveHandler.me.SaveGame(15f);     // a later one does not put it off
        // A single frame is enough to write, so the 0 s request was kept despite the later 15 s
        // request.
        Engine.Frame();
        Assert.NotEqual(after15, File.ReadAllText(savePath));
    }

    [Fact]
    public void UnreadableSave_MovedAsideAndFreshSaveMade()
    {
        // The folder may not exist yet in a fresh data path.
        Directory.CreateDirectory(Path.GetDirectoryName(savePath));
        File.WriteAllText(savePath, "not a save");
        // An existing backup under the _deleted name, to see what happens to it.
        File.WriteAllText(savePath + "_deleted", "an older one");
        World.Start();
        Engine.Run(0.1f);
        Assert.Contains(log, l => l.StartsWith("Can not read saved account file"));
        // The unreadable file replaced the old backup under the _deleted name.
        Assert.Equal("not a save", File.ReadAllText(savePath + "_deleted"));
        // A fresh save was made, starting at the Intro scene.
        Assert.Equal(SceneType.Intro, PlayerSaveHandler.me.playerSave.lastSceneVisited);

        log.Clear();
        Restart();
        // The fresh save was written to savePath, so the next start reads it without error and
        // leaves the backup as it was.
        Assert.DoesNotContain(log, l => l.StartsWith("Can not read"));
        Assert.Equal("not a save", File.ReadAllText(savePath + "_deleted"));

        MemoryStream stream = new MemoryStream();   // a file naming a type no save holds is refused before it is made
        new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(stream, new NotASave());
        // Wrapped the way a save is, first Base64 and then PlayerSave_Base.Encrypt, so the refusal
        // comes from the type inside and not from the wrapping.
        File.WriteAllText(savePath, PlayerSave_Base.Encrypt(Convert.ToBase64String(stream.ToArray())));
        Restart();
        Assert.Contains(log, l => l.StartsWith("Can not read saved account file"));
        // made is still false, so no NotASave instance was completed.
        Assert.False(NotASave.made);
    }

    /// <summary>
    /// Serializable type whose deserialization callback sets a static flag. The flag shows whether
    /// an instance was ever completed while reading.
    /// </summary>
    [Serializable]
    public class NotASave : System.Runtime.Serialization.IDeserializationCallback
    {
        public static bool made;
        public void OnDeserialization(object sender) { made = true; }
    }

    [Fact]
    public void Job03_TextsFromTheTableWithEnglishFallbackRefreshedOnChange()
    {
        string folder = Path.Combine(dataPath, "Strings");
        Directory.CreateDirectory(Path.Combine(folder, "Localization"));
        // Only a German table, holding two entries. streamingAssetsPath points the game at this
        // folder.
        File.WriteAllText(Path.Combine(folder, "Localization", "German.json"), "{ \"Button_NewGame\": \"Neues Spiel\", \"Stage\": \"Abschnitt\" }");
        Engine.streamingAssetsPath = folder;
        World.Start();
        Engine.Run(3f);
        // English texts still show, although no English table exists in this folder.
        Assert.Contains("New Game", World.VisibleTexts());

        World.Click("Language");
        List<string> texts = World.VisibleTexts();
        Assert.Contains("Neues Spiel", texts);
        // Quit has no German entry, so the English text is used in its place.
        Assert.Contains("Quit", texts);
        Assert.Contains("Deutsch", texts);
        // The scene name joins the localized Stage word with the stage number.
        Assert.Equal("Abschnitt 1-2", SceneController.me.GetSceneName(SceneType.Stage_1_2));
        // Outside a debug build, no English table is written.
        Assert.False(File.Exists(Path.Combine(folder, "Localization", "English.json")));
    }

    [Fact]
    public void LocalizedSceneName_ShownWhenLoadedThroughSceneController()
    {
        World.Start();
        Engine.Run(3f);
        World.Click("Language");
        SceneController.me.LoadScene(SceneType.Stage_1_MiniBoss);
        Engine.Run(0.5f);
        // Stage_1_MiniBoss's German banner reads Aufzug when loaded this way.
        Assert.Contains("Aufzug", SpawnedTexts());
        Assert.Equal("Abschnitt 2-1", SceneController.me.GetSceneName(SceneType.Stage_2_1));
    }

    [Fact]
    public void DebugBuild_AddsMissingStringsToEveryTable()
    {
        string folder = Path.Combine(dataPath, "Debug");
        Directory.CreateDirectory(folder);
        string cwd = Directory.GetCurrentDirectory();
        try
        {
            // The working directory is moved into the test folder and restored in finally, so the
            // files the debug build writes land in dataPath and later tests are not affected.
            Directory.SetCurrentDirectory(folder);
            Engine.streamingAssetsPath = folder;
            Engine.isDebugBuild = true;
            World.Start();
            Engine.Run(3f);
            World.Click("Language");
            // No Deutsch table exists here, so the English text shows.
            Assert.Contains("New Game", World.VisibleTexts());
            foreach (Localization loc in Enum.GetValues(typeof(Localization)))
            {
                Dictionary<StringType, string> table = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<StringType, string>>(
                    File.ReadAllText(Path.Combine(folder, "Localization", loc + ".json")));
                // Each language's table gets Button_NewGame. English gets the text itself, and
                // every other language gets the English text prefixed with "XXX: ".
                Assert.Equal(loc == Localization.English ? "New Game" : "XXX: New Game", table[StringType.Button_NewGame]);
            }
        }
        finally
        {
            Directory.SetCurrentDirectory(cwd);
        }
    }

    [Fact]
    public void Job04_LevelStartsRespawnsAtCheckpointAndExitLoadsTheNextScene()
    {
        Level(SceneType.Stage_1_1, null, 0.5f);
        // Half a second in, the player stands at the spawn and the intro banner shows the scene
        // name.
        Assert.Equal(new Vector3(0f, 1f, 0f), World.player.transform.position);
        Assert.Equal(1, LevelController.me.nCollectablesTotal);
        Assert.Contains("Stage 1-1", SpawnedTexts());
        Assert.False(LevelController.me.levelIsStarted);
        Engine.Run(7.5f);
        // The level counts as started only after the intro, which ends between 0.5 s and 8 s.
        Assert.True(LevelController.me.levelIsStarted);
        Assert.Empty(SpawnedTexts());

        Hold("Horizontal", 2.2f);
        Assert.InRange(PlayerX, 10.5f, 14f);
        // Running 2.2 s to the right passes a checkpoint, which becomes the respawn point at (10,
        // 2).
        Assert.Equal(new Vector3(10f, 2f, 0f), LevelController.me.GetRespawnPosition());
        Hold("Horizontal", 1.5f);
        // Further right, the exit ends the level.
        Assert.False(LevelController.me.levelIsStarted);
        Engine.Run(6.2f);
        // The outro adds "Clear!" after the scene-name banner.
        Assert.Equal(new[] { "Stage 1-1", "Clear!" }, SpawnedTexts());
        Engine.Run(3f);
        // Then the next scene, Stage_1_2, loads with the player back at its spawn.
        Assert.Equal(SceneType.Stage_1_2, LevelController.me.sceneType);
        Assert.Equal(new Vector3(0f, 1f, 0f), World.player.transform.position);
    }

    [Fact]
    public void Job05_StageSelectListsVisitedStagesAndEntersTheChosenOne()
    {
        Level(SceneType.Stage_1_1);
        SceneController.me.LoadScene(SceneType.Stage_1_2);
        // Stage_1_1 and then Stage_1_2 are now both visited, which makes SelectStage available.
        Engine.Run(8f);
        Assert.True(World.Click("SelectStage"));
        // Each entry shows the stage name and its collected / total count.
        Assert.Equal(new[] { "Stage 1-1  0 / 1", "Stage 1-2  0 / 1" },
            UI_SelectStageButton.me.stageList.GetComponentsInChildren<Text>().Select(t => t.text));
        Assert.True(World.Click("Stage1"));
        Engine.Run(2.1f);
        Assert.Equal(SceneType.Stage_1_1, LevelController.me.sceneType);

        // shown at the entrance, hidden on leaving it; the exit to the visited Stage_1_2 offers it instead of ending the level
        Engine.Run(8f);
        Assert.True(World.FindButton("SelectStage").isActiveAndEnabled);
        Hold("Horizontal", 1f);
        Assert.False(World.FindButton("SelectStage").isActiveAndEnabled);
        Hold("Horizontal", 2.3f);
        Assert.True(LevelController.me.levelIsStarted);
        // At the exit the button shows again and the level keeps running instead of ending,
        // because Stage_1_2 was visited.
        Assert.True(World.FindButton("SelectStage").isActiveAndEnabled);
        // Stepping back left leaves the exit area, and the button hides.
        Hold("Horizontal", 0.5f, -1f);
        Assert.False(World.FindButton("SelectStage").isActiveAndEnabled);
    }

    [Fact]
    public void HasOtherVisitedScenes_CountsOnlyScenesBesideTheGivenOne()
    {
        World.Start();
        Engine.Run(0.1f);
        PlayerSaveHandler handler = PlayerSaveHandler.me;
        Assert.False(handler.HasOtherVisitedScenes(SceneType.Stage_1_1));
        handler.AddVisitedScene(SceneType.Intro);
        // Intro does not count as another visited scene.
        Assert.False(handler.HasOtherVisitedScenes(SceneType.Stage_1_1));
        handler.AddVisitedScene(SceneType.Stage_1_1);
        // The given scene itself is left out, so a level does not count its own visit.
        Assert.False(handler.HasOtherVisitedScenes(SceneType.Stage_1_1));
        Assert.True(handler.HasOtherVisitedScenes(SceneType.Stage_1_2));
        handler.AddVisitedScene(SceneType.Stage_1_2);
        // Only a second stage, beside the given one, makes the answer true.
        Assert.True(handler.HasOtherVisitedScenes(SceneType.Stage_1_1));
    }

    /// <summary>
    /// A 1 by 2 trigger at the given x, one unit up, that carries the force-field tutorial message.
    /// It is activated only after all of its fields are set.
    /// </summary>
    static void AddMessageTrigger(GameObject scene, float x)
    {
        GameObject go = new GameObject("MT_ForceField");
        go.SetActive(false);
        go.transform.SetParent(scene.transform);
        go.transform.position = new Vector3(x, 1f, 0f);
        BoxCollider2D box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(1f, 2f);
        box.isTrigger = true;
        MT_ForceField trigger = go.AddComponent<MT_ForceField>();
        trigger.isActive = true;
        trigger.mySwitches = new List<Switch>();
        go.SetActive(true);
    }

    [Fact]
    public void Job14_TutorialMessageShownOnceAndRemembered()
    {
        // The trigger at x = 3 lies on the player's path to the right.
        Level(SceneType.Stage_1_1, s => AddMessageTrigger(s, 3f));
        Hold("Horizontal", 1.5f);
        // Touching the trigger opens the message as a menu freeze.
        Assert.True(TimeFreezer.me.isMenuFrozen);
        Assert.Contains("Force Fields", World.VisibleTexts());
        Assert.True(World.Click("Okay"));
        Assert.False(TimeFreezer.me.isMenuFrozen);
        // Closing the message records ForceField as seen.
        Assert.True(PlayerSaveHandler.me.HasSimpleSave(SimpleSaveType.ForceField));
        Hold("Horizontal", 0.6f, -1f);
        Hold("Horizontal", 1f);
        Assert.True(PlayerX > 4f);
        // Walking back and through the trigger again opens nothing.
        Assert.False(World.Click("Okay"));

        // Fifteen seconds let the save be written before the restart.
        Engine.Run(15f);
        // After the restart, the seen flag comes from the save, so the message stays closed.
        Level(SceneType.Stage_1_1, s => AddMessageTrigger(s, 3f), 8f, true);
        Hold("Horizontal", 1f);
        Assert.True(PlayerX > 4f);
        Assert.False(World.Click("Okay"));
    }

    [Fact]
    public void Job17_MusicFadesAndPooledSoundsWithCooldown()
    {
        Level(SceneType.Stage_1_1);
        List<AudioSource> music = MusicFader.me.allSources;
        // Level music plays at 0.025.
        Assert.Equal(0.025f, music[(int)MusicType.Level].volume);
        MusicFader.me.FadeMusic(MusicType.Level, MusicType.Boss);
        Engine.Run(1.1f);
        // Within about a second the fade brings Level to 0, and a second later Boss reaches 0.025.
        Assert.Equal(0f, music[(int)MusicType.Level].volume);
        Engine.Run(1.1f);
        Assert.Equal(0.025f, music[(int)MusicType.Boss].volume);
        MusicFader.me.StartFading(true, 0f, true, MusicType.Boss);      // a fade of no duration ends at once
        Assert.Equal(0f, music[(int)MusicType.Boss].volume);
        // With false and a duration of 0, Level jumps straight back to 0.025.
        MusicFader.me.StartFading(false, 0f, true, MusicType.Level);
        Assert.Equal(0.025f, music[(int)MusicType.Level].volume);

        AudioClip clip = AudioClip.Create("Beep", 2f);
        // Active AudioSpawn objects under LevelController that play this clip.
        Func<AudioSpawn[]> playing = () => LevelController.me.GetComponentsInChildren<AudioSpawn>().Where(a => a.GetComponent<AudioSource>().clip == clip).ToArray();
        SoundController.me.PlaySound(clip, 0.5f);
        SoundController.me.PlaySound(clip, 0.5f);
        // The second request, made at the same moment, is dropped: there is still one instance,
        // taken from the pool.
        Assert.Single(playing());
        Assert.True(playing()[0].isPooled);
        Engine.Run(0.8f);
        SoundController.me.PlaySound(clip, 0.5f);
        // After 0.8 s a new request plays, next to the first instance.
        Assert.Equal(2, playing().Length);
        Engine.Run(2.1f);
        Assert.Empty(playing());
        // Once both have finished they are inactive but kept, so two spawns remain for reuse.
        Assert.Equal(2, LevelController.me.GetComponentsInChildren<AudioSpawn>(true).Count(a => a.GetComponent<AudioSource>().clip == clip));
    }

    [Fact]
    public void Job19_OptionsMenuFreezesAndItsSettingsSurviveARestart()
    {
        Level(SceneType.Stage_1_1);
        Hold("Escape", 0.1f);
        // Escape opens the options menu and freezes time.
        Assert.True(TimeFreezer.me.isMenuFrozen);
        Assert.Equal(0f, Time.timeScale);
        Hold("Horizontal", 1f);
        // While frozen, input does not move the player from x = 0.
        Assert.Equal(0f, PlayerX, 2);
        Assert.True(World.Click("PotatoMode"));
        Assert.True(World.Click("Music"));
        World.sliders["Volume"].value = 0.3f;
        // NextPosition moves the selection on to uiPositions[1], which the X and Scale sliders
        // then edit. Its y is -350 after the restart.
        Assert.True(World.Click("NextPosition"));
        World.sliders["X"].value = 120f;
        World.sliders["Scale"].value = 1.5f;
        Assert.Contains("Low Quality Mode: On", World.VisibleTexts());
        Assert.Contains("Music: Off", World.VisibleTexts());
        Hold("Escape", 0.1f);
        Assert.False(TimeFreezer.me.isMenuFrozen);
        Assert.Equal(1f, Time.timeScale);
        // The closed menu's buttons cannot be clicked.
        Assert.False(World.Click("PotatoMode"));

        // Only about 0.1 s passed after the menu closed, yet every setting comes back after the
        // restart.
        Restart();
        Assert.True(SV.potatoMode);
        Assert.False(MusicFader.me.enableMusic);
        Assert.Equal(0.3f, AudioListener.volume);
        Transform jump = UI_Positioning.me.uiPositions[1].transform;
        Assert.Equal(new Vector3(120f, -350f, 0f), jump.localPosition);
        Assert.Equal(new Vector3(1.5f, 1.5f, 1f), jump.localScale);
        SceneController.me.LoadScene(SceneType.Stage_1_1);
        Engine.Run(8f);
        // With music turned off, the level track stays silent after the intro.
        Assert.Equal(0f, MusicFader.me.allSources[(int)MusicType.Level].volume);
        Collectable collectable = World.scene.GetComponentInChildren<Collectable>();
        Assert.False(collectable.models[0].activeSelf);
        // With SV.potatoMode on, collectables show their second model and not their first.
        Assert.True(collectable.models[1].activeSelf);
    }

    [Fact]
    public void ShowOnSystem_KeepsOnlyTheDesktopsObjects()
    {
        List<GameObject> shown = new List<GameObject>();
        foreach (SystemToShow system in Enum.GetValues(typeof(SystemToShow)))
        {
            GameObject go = new GameObject(system.ToString());
            go.AddComponent<ShowOnSystem>().systemToShow = system;
            shown.Add(go);
        }
        Engine.Frame();
        // One object per SystemToShow value, in enum order. After one frame only the second and
        // third stay active.
        Assert.Equal(new[] { false, true, true, false }, shown.Select(g => g.activeSelf));
    }
}
