// The host's scenes: builds with the engine stand-in what the game's Unity scenes would hold.
//
//   World.Start()                    registers resources and scenes, builds the persistent objects and loads
//                                    "MainMenu" (Unity's first scene). Engine settings are set by the caller before.
//   World.RegisterResources()        the prefab Resources.Load("EnemyFormationConnection") returns (SV).
//   World.RegisterScenes()           every SceneType name: MainMenu -> BuildMainMenu, others -> BuildLevel.
//   World.BuildPersistent()          GameController (singletons, camera, UI) and the player, both kept across loads.
//   World.BuildMainMenu()            the start screen.
//   World.BuildLevel(type, next)     a small level: floor, entrance, collectable, checkpoint, map area, exit to next.
//   World.NextScene(type)            the next SceneType that is a stage (MainMenu if none).
//   World.Click(name)                clicks a named UI button if it is shown and interactable ("Stage<N>": N-th
//                                    entry of the stage-select list); false otherwise.
//   World.VisibleTexts()             the texts of the UI shown now.
//   World.buttons, World.sliders     the named UI controls; gameController, player, mainCamera, canvas, scene roots.
//
// Each part is built under an inactive root, wired, then activated at once, as Unity wakes a loaded scene.
using System;
using System.Collections.Generic;
using DigitalRuby.LightningBolt;
using Rewired.ComponentControls;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Holds the built scenes in static state. Start fills the buttons and sliders dictionaries, and
/// each builder overwrites gameController, mainCamera, canvas, player or scene. Click, FindButton
/// and VisibleTexts read these fields later, so they see only what the latest builds left there.
/// </summary>
public static class World
{
    /// <summary>
    /// Filled only by AddButton and keyed by the name passed in. A repeated name replaces the
    /// earlier entry, so Click reaches only the last button built under that name. Start is the
    /// only place the dictionary is cleared, so entries from one scene's build stay after another
    /// scene loads.
    /// </summary>
    public static readonly Dictionary<string, Button> buttons = new Dictionary<string, Button>();
    public static readonly Dictionary<string, Slider> sliders = new Dictionary<string, Slider>();
    /// <summary>
    /// BuildMainMenu and BuildLevel both assign scene, so it always points at the root of the most
    /// recently built scene; VisibleTexts reads canvas and this root.
    /// </summary>
    public static GameObject gameController, mainCamera, canvas, player, scene;

    /// <summary>
    /// Clearing first lets a second Start begin with empty dictionaries. The persistent objects are
    /// built and activated before the first LoadScene, so they already exist when MainMenu's
    /// builder runs.
    /// </summary>
    public static void Start()
    {
        buttons.Clear();
        sliders.Clear();
        RegisterResources();
        RegisterScenes();
        BuildPersistent();
        SceneManager.LoadScene(SceneType.MainMenu.ToString());
    }

    public static void RegisterResources()
    {
        GameObject connection = Engine.CreatePrefab("EnemyFormationConnection");
        // The Connection's lightning field points at the LightningBoltScript on the same prefab
        // object, so each copy made from the prefab carries its own pair.
        connection.AddComponent<Connection>().lightning = connection.AddComponent<LightningBoltScript>();
        Engine.RegisterResource("EnemyFormationConnection", connection);
    }

    public static void RegisterScenes()
    {
        // Builders are registered here, not run; each one runs when the engine loads that scene
        // name.
        foreach (SceneType type in Enum.GetValues(typeof(SceneType)))
        {
            // None gets no scene. For every other value the lambda captures this iteration's own
            // foreach variable, so each scene builds its own type. NextScene is worked out only
            // when that scene is loaded.
            if (type == SceneType.MainMenu) Engine.RegisterScene(type.ToString(), BuildMainMenu);
            else if (type != SceneType.None) Engine.RegisterScene(type.ToString(), () => BuildLevel(type, NextScene(type)));
        }
    }

    /// <summary>
    /// Returns the first enum value above type whose name, with "X1_" removed, starts with
    /// "Stage_". A value named X1_Stage_3 would count as a stage. When no later value qualifies,
    /// the last stage's exit leads back to MainMenu.
    /// </summary>
    public static SceneType NextScene(SceneType type)
    {
        // The comparison t > type uses the enum's numeric values, so the result follows those
        // values, not declaration order or the names.
        foreach (SceneType t in Enum.GetValues(typeof(SceneType)))
            if (t > type && t.ToString().Replace("X1_", "").StartsWith("Stage_")) return t;
        return SceneType.MainMenu;
    }

    // == PERSISTENT OBJECTS ==
    public static void BuildPersistent()
    {
        // Root returns an inactive object, so nothing added beneath gc wakes until
        // gc.SetActive(true) at the end of this method, after every field is wired.
        GameObject gc = gameController = Root("GameController");
        gc.AddComponent<GameController>();
        // This one pooler is also handed to SoundController, PlayerShooter and PlayerEffects, so
        // all of them draw pooled objects from the same place.
        ObjectPooler pooler = Child(gc, "ObjectPooler").AddComponent<ObjectPooler>();
        Child(gc, "PlayerSaveHandler").AddComponent<PlayerSaveHandler>();
        Child(gc, "StringDatabase").AddComponent<StringDatabase>();
        Child(gc, "SceneController").AddComponent<SceneController>();
        Child(gc, "InputControl").AddComponent<InputControl>();
        Child(gc, "TimeFreezer").AddComponent<TimeFreezer>();
        Child(gc, "PlayerResources").AddComponent<PlayerResources>();
        PlayerCollectables collectables = Child(gc, "PlayerCollectables").AddComponent<PlayerCollectables>();
        collectables.pickupEffect = Child(collectables.gameObject, "PickupEffect");
        Child(gc, "UnlockController").AddComponent<UnlockController>();

        MusicFader music = Child(gc, "MusicFader").AddComponent<MusicFader>();
        music.allSources = new List<AudioSource>();
        // One looping AudioSource per MusicType with a 120-second clip. allSources is filled in
        // the order the enum values are returned, so a source's index follows that order.
        foreach (MusicType t in Enum.GetValues(typeof(MusicType)))
        {
            AudioSource source = Child(music.gameObject, "Music_" + t).AddComponent<AudioSource>();
            source.clip = AudioClip.Create("Music_" + t, 120f);
            source.loop = true;
            music.allSources.Add(source);
        }

        // The AudioSpawn prefab is never placed in the hierarchy. SoundController reaches it only
        // through audioSpawnPrefab, together with the shared pooler.
        GameObject audioSpawn = Engine.CreatePrefab("AudioSpawn");
        audioSpawn.AddComponent<AudioSource>();
        audioSpawn.AddComponent<AudioSpawn>();
        SoundController sound = Child(gc, "SoundController").AddComponent<SoundController>();
        sound.audioSpawnPrefab = audioSpawn;
        sound.objectPooler = pooler;
        sound.clickSound = AudioClip.Create("Click", 0.1f);
        Child(gc, "ShotKiller").AddComponent<ShotKiller>();

        // Camera and UI go under gc, but BuildPlayer makes a separate root. That is why two
        // SetActive calls follow, with gc activated before the player.
        BuildCamera(gc);
        BuildUI(gc);
        BuildPlayer(pooler);

        gc.SetActive(true);
        player.SetActive(true);
    }

    static void BuildCamera(GameObject gc)
    {
        GameObject cam = mainCamera = Child(gc, "Main Camera");
        // The MainCamera tag is what Unity's Camera.main looks up, so this camera is the one
        // returned there.
        cam.tag = "MainCamera";
        Camera camera = cam.AddComponent<Camera>();
        camera.orthographic = true;
        camera.orthographicSize = 5f;
        cam.AddComponent<CameraMover>();
        CameraEffects fx = cam.AddComponent<CameraEffects>();
        fx.timeFreezeActive = Child(cam, "TimeFreezeActive");
        fx.flashWhite = Child(cam, "FlashWhite");
        fx.flashRed = Child(cam, "FlashRed");
        fx.startGame = Child(cam, "StartGame");
        fx.playerDeath = Child(cam, "PlayerDeath");
        fx.lowLife = Child(cam, "LowLife");
        fx.lowLifeHarsh = Child(cam, "LowLifeHarsh");
        fx.openDoorModel = Child(cam, "OpenDoorModel");
        fx.openDoorModel.AddComponent<Animator>();
        // The two door meshes are children of openDoorModel, so they show and hide with it.
        fx.openDoorMeshes = new List<GameObject> { Child(fx.openDoorModel, "DoorLeft"), Child(fx.openDoorModel, "DoorRight") };
        fx.GameOverScreen = Child(cam, "GameOverScreen");
        fx.openDoorSound = Sound(cam, "OpenDoorSound", 1f);
        fx.closeDoorSound = Sound(cam, "CloseDoorSound", 1f);
        // Only FloatingText carries a Text; the two life effects get an Image instead.
        fx.textPrefab = UIItemPrefab("FloatingText", true);
        fx.lostLifeUIEffect = UIItemPrefab("LostLifeEffect", false);
        fx.restoreLifesUIEffect = UIItemPrefab("RestoreLivesEffect", false);
    }

    // a UI item CameraEffects spawns: fades out and is destroyed after a while
    static GameObject UIItemPrefab(string name, bool withText)
    {
        GameObject go = Engine.CreatePrefab(name);
        go.AddComponent<RectTransform>();
        SpawnedUIItem item = go.AddComponent<SpawnedUIItem>();
        UIEffect effect = go.AddComponent<UIEffect>();
        // SpawnedUIItem and UIEffect share one Text. Program.Message reads SpawnedUIItem.myText,
        // so it reports what the fading effect shows.
        if (withText) item.myText = effect.myText = go.AddComponent<Text>();
        else { effect.myImage = go.AddComponent<Image>(); effect.myImageColor = Color.white; }
        // The item fades toward Color.clear, and TimedDestroy removes it 3.5 seconds after it
        // appears.
        effect.fadeColor = true;
        effect.targetColor = Color.clear;
        go.AddComponent<TimedDestroy>().lifeTime = 3.5f;
        return go;
    }

    static void BuildUI(GameObject gc)
    {
        GameObject ui = canvas = Child(gc, "Canvas", true);
        UIStatic hud = ui.AddComponent<UIStatic>();
        hud.canvasScaler = ui.AddComponent<CanvasScaler>();

        hud.defaultInterface = Child(ui, "DefaultInterface", true);
        // The default interface starts hidden and shows only once game code switches it on.
        hud.defaultInterface.SetActive(false);
        Bar(hud.defaultInterface, ResourceType.HP);
        Bar(hud.defaultInterface, ResourceType.TimeFreeze);
        Bar(hud.defaultInterface, ResourceType.Lives);
        hud.collectablesNameText = Label(hud.defaultInterface, "CollectablesName", "");
        hud.collectablesText = Label(hud.defaultInterface, "Collectables", "");
        // UI_Positioning.me is looked up when the button is clicked, not here. That works even
        // though UI_Positioning is built further down in this method.
        AddButton(hud.defaultInterface, "Options", "Options", StringType.Button_Options, () => UI_Positioning.me.TogglePositioning(true));

        hud.mobileInterface = Child(ui, "MobileInterface", true);
        // These offsets lie inside the ranges of the X and Y sliders built below (-960 to 960 and
        // -540 to 540), so the sliders can reach each starting position.
        List<UI_Position> positions = new List<UI_Position>
        {
            Movable(hud.mobileInterface, UIPositionSave.Joystick, -700f, -350f),
            Movable(hud.mobileInterface, UIPositionSave.JumpButton, 700f, -350f),
            Movable(hud.mobileInterface, UIPositionSave.TimeFreezeButton, 700f, -150f),
        };

        // Press_Map is bound to this hud's instance; the button starts hidden, so Click returns
        // false for "Map" until something shows it.
        hud.mapButton = AddButton(ui, "Map", "Map", StringType.Button_Map, hud.Press_Map).gameObject;
        hud.mapButton.SetActive(false);
        hud.freezeTimeButton = AddButton(ui, "FreezeTime", "Freeze Time", StringType.Button_FreezeTime, () => InputControl.me.SetPressed(ButtonName.TimeFreeze)).gameObject;
        hud.gameOverButtons = Child(ui, "GameOverButtons", true);
        AddButton(hud.gameOverButtons, "RestoreLives", "Restore Lives", StringType.Button_GameOver_RestoreLives, hud.Press_RestoreLives);
        hud.gameOverButtons.SetActive(false);
        // Bar skips the value text for LoadingProgress, so this bar has a fill image only.
        Bar(ui, ResourceType.LoadingProgress);

        UI_LifeLost lifeLost = Child(ui, "UI_LifeLost", true).AddComponent<UI_LifeLost>();
        lifeLost.text = Label(lifeLost.gameObject, "Text", "");
        lifeLost.lifeImage = Child(lifeLost.gameObject, "LifeImage", true);
        lifeLost.lifeImage.AddComponent<Image>();

        UI_Messages messages = Child(ui, "UI_Messages", true).AddComponent<UI_Messages>();
        // Program.Message reports title and message only while this MessageBox is active in the
        // hierarchy.
        messages.messageBox = Child(messages.gameObject, "MessageBox", true);
        messages.titleText = Label(messages.messageBox, "Title", "");
        messages.messageText = Label(messages.messageBox, "Message", "");
        AddButton(messages.messageBox, "Okay", "Okay", StringType.Okay, messages.Press_Okay);

        Child(ui, "UI_TouchShoot", true).AddComponent<UI_TouchShoot>();

        UI_Positioning options = Child(ui, "UI_Positioning", true).AddComponent<UI_Positioning>();
        GameObject menu = options.menu = Child(options.gameObject, "Menu", true);
        options.uiPositions = positions;
        options.buttons = new List<Selectable>
        {
            AddButton(menu, "Close", "Close", StringType.Close, options.Press_Close),
            AddButton(menu, "PotatoMode", "Low Quality Mode: Off", StringType.None, options.Press_PotatoMode),
            AddButton(menu, "Music", "Music: On", StringType.None, options.Press_Music),
            AddButton(menu, "NextPosition", ">", StringType.None, options.Press_NextPosition),
        };
        // The true flag also finds the Label child AddButton made while it is inactive, so both
        // texts are bound no matter what is showing.
        options.potatoModeText = buttons["PotatoMode"].GetComponentInChildren<Text>(true);
        options.musicText = buttons["Music"].GetComponentInChildren<Text>(true);
        // Through the out parameter, xText receives the slider's own Label, the child AddSlider
        // creates.
        options.buttons.Add(options.xSlider = AddSlider(menu, "X", -960f, 960f, options.Change_X, out options.xText));
        options.buttons.Add(options.ySlider = AddSlider(menu, "Y", -540f, 540f, options.Change_Y, out options.yText));
        options.buttons.Add(options.scaleSlider = AddSlider(menu, "Scale", 0.5f, 2f, options.Change_Scale, out options.scaleText));
        options.buttons.Add(options.volumeSlider = AddSlider(menu, "Volume", 0f, 1f, options.Change_Volume, out options.volumeText));

        UI_SelectStageButton select = Child(ui, "UI_SelectStageButton", true).AddComponent<UI_SelectStageButton>();
        select.button = AddButton(select.gameObject, "SelectStage", "Select Stage", StringType.Button_SelectStage, select.Press_SelectStage).gameObject;
        select.stageList = Child(select.gameObject, "StageList", true);
        // Each entry is a Button with a Text child. FindButton's "Stage<N>" form reads the Buttons
        // under stageList, which this prefab makes possible.
        GameObject entry = select.stageEntryPrefab = Engine.CreatePrefab("StageEntry");
        entry.AddComponent<RectTransform>();
        entry.AddComponent<Image>();
        entry.AddComponent<Button>();
        Label(entry, "Text", "");

        UI_Building building = Child(ui, "UI_Building", true).AddComponent<UI_Building>();
        building.panel = Child(building.gameObject, "Panel", true);
        // Registered as "BuildingClose" because the positioning menu already owns the key "Close";
        // a shared key would let one replace the other in buttons.
        AddButton(building.panel, "BuildingClose", "Close", StringType.Close, building.Press_Close);

        GameObject fader = Child(ui, "ScreenFader", true);
        fader.AddComponent<Image>();
        fader.AddComponent<ScreenFader>();
    }

    static void Bar(GameObject parent, ResourceType type)
    {
        // The object is named from the enum value, for example ResourceType.HP gives "HPBar".
        UI_Resource bar = Child(parent, type + "Bar", true).AddComponent<UI_Resource>();
        bar.resourceType = type;
        bar.fillImage = bar.gameObject.AddComponent<Image>();
        if (type != ResourceType.LoadingProgress) bar.valueText = Label(bar.gameObject, "Value", "");
    }

    static UI_Position Movable(GameObject parent, UIPositionSave save, float x, float y)
    {
        GameObject go = Child(parent, save.ToString(), true);
        go.transform.localPosition = new Vector3(x, y, 0f);
        go.AddComponent<Image>();
        UI_Position position = go.AddComponent<UI_Position>();
        position.uiPositionSave = save;
        return position;
    }

    // == PLAYER ==
    static void BuildPlayer(ObjectPooler pooler)
    {
        // The player is a root of its own, not a child of gc; BuildPersistent activates it
        // separately.
        GameObject p = player = Root("Player");
        p.tag = "Player";
        p.layer = LayerMask.NameToLayer("Player");
        // Freezing rotation keeps the capsule upright under physics.
        p.AddComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeRotation;
        p.AddComponent<CapsuleCollider2D>().size = new Vector2(1f, 2f);
        PlayerCharacter character = p.AddComponent<PlayerCharacter>();
        character.crashDamage = 5f;
        PlayerMovement movement = p.AddComponent<PlayerMovement>();
        PlayerShooter shooter = p.AddComponent<PlayerShooter>();
        PlayerEffects effects = p.AddComponent<PlayerEffects>();
        p.AddComponent<PlayerShrinker>();
        p.AddComponent<PlayerInteract>();

        GameObject model = Child(p, "Model");
        Animator animator = model.AddComponent<Animator>();
        GameObject deathEffect = Child(p, "DeathEffect");
        deathEffect.SetActive(false);
        character.playerModel = new List<GameObject> { model };
        character.lineMovementEffect = Child(p, "LineMovementEffect");
        character.playerDeathEffect = deathEffect;

        movement.animator = animator;
        // The list order is idle, run, jump.
        movement.JetEffects = new List<GameObject> { Child(p, "Jet_Idle"), Child(p, "Jet_Run"), Child(p, "Jet_Jump") };
        movement.jetRecoilEffect = EffectPrefab("JetRecoil", null);
        movement.changeLevelSound = Sound(p, "ChangeLevelSound", 1f);
        movement.linePrefab = LinePrefab("Line");
        movement.lineAlreadyMovedPrefab = LinePrefab("LineAlreadyMoved");
        movement.tackleRadiusIndicator = Child(p, "TackleRadius").AddComponent<LineRenderer>();

        // spawn points outside the body's collider, in PlayShootAnimation's order (up full ... down full)
        shooter.shotSpawnPositions = new List<GameObject>();
        // The capsule is 1 by 2, reaching 1.0 above and below centre and 0.5 to each side. The top
        // point at y 1.3 sits 0.3 above it; the side points at x 0.8 sit 0.3 beyond its side.
        Vector2[] spawns = { new Vector2(0f, 1.3f), new Vector2(0.6f, 1.2f), new Vector2(0.8f, 0.6f), new Vector2(0.8f, 0f), new Vector2(0.8f, -0.6f), new Vector2(0.6f, -1.2f), new Vector2(0f, -1.3f) };
        for (int i = 0; i < spawns.Length; i++)
        {
            // Names ShotSpawn_0 to ShotSpawn_6 match their list index.
            GameObject spawn = Child(p, "ShotSpawn_" + i);
            spawn.transform.localPosition = spawns[i];
            shooter.shotSpawnPositions.Add(spawn);
        }
        // Index 0 is the plain shot; index 1 is the upgraded shot built with bouncing.
        shooter.shotPrefabs = new List<GameObject> { ShotPrefab("LaserShot", false), ShotPrefab("LaserShot_Upgraded", true) };
        shooter.objectPooler = pooler;

        effects.playerWeaponModel = Child(model, "Weapon");
        effects.animator = animator;
        effects.spotLight = Child(p, "SpotLight");
        effects.lowDamageEffects = new List<GameObject> { Child(p, "LowDamageEffect") };
        effects.highDamageEffects = new List<GameObject> { Child(p, "HighDamageEffect") };
        effects.veryHighDamageEffects = new List<GameObject> { Child(p, "VeryHighDamageEffect") };
        effects.playerExplodeEffect = EffectPrefab("PlayerExplosion", AudioClip.Create("PlayerExplosion", 1f));
        effects.playerDeathEffect = deathEffect;
        effects.magnetStart = Child(p, "MagnetStart");
        effects.magnetEnd = Child(p, "MagnetEnd");
        effects.magnetEffect = Child(p, "MagnetEffect");
        effects.objectPooler = pooler;
    }

    static GameObject ShotPrefab(string name, bool bounce)
    {
        GameObject shot = Engine.CreatePrefab(name);
        shot.tag = "PlayerShot";
        shot.layer = LayerMask.NameToLayer("PlayerShot");
        // Zero gravity keeps shots on the line they are fired along.
        shot.AddComponent<Rigidbody2D>().gravityScale = 0f;
        CircleCollider2D collider = shot.AddComponent<CircleCollider2D>();
        collider.radius = 0.1f;
        // A bounciness of 1 returns the shot's full speed on each bounce, and only the upgraded
        // shot gets it.
        if (bounce) collider.sharedMaterial = new PhysicsMaterial2D { bounciness = 1f };
        // Shot_Bounce is stored as a Shot, so it must derive from Shot. The explosion and models
        // are set through that shared type.
        Shot s = bounce ? shot.AddComponent<Shot_Bounce>() : shot.AddComponent<Shot>();
        s.explosionGO = EffectPrefab(name + "_Explosion", AudioClip.Create(name + "_Explosion", 0.3f));
        s.models = new List<GameObject> { Child(shot, "Model"), Child(shot, "Model_Potato") };
        return shot;
    }

    static GameObject EffectPrefab(string name, AudioClip clip)
    {
        GameObject go = Engine.CreatePrefab(name);
        EffectHelper effect = go.AddComponent<EffectHelper>();
        effect.lifeTime = 0.5f;
        // A clip is added only when one is given, so JetRecoil's effect, made with null, has no
        // sound.
        if (clip != null) effect.audioClips.Add(clip);
        return go;
    }

    static GameObject LinePrefab(string name)
    {
        GameObject go = Engine.CreatePrefab(name);
        go.AddComponent<LineRenderer>();
        return go;
    }

    // == SCENES ==
    public static void BuildMainMenu()
    {
        GameObject root = scene = Root(SceneType.MainMenu.ToString());
        // From -5 to 5 gives a floor centred at x 0 and 10 wide.
        Floor(root, -5f, 5f);
        StartScreen start = root.AddComponent<StartScreen>();
        start.playerPosition = Child(root, "PlayerPosition");
        // Set in world space; the root stays at the origin, so world and local match here.
        start.playerPosition.transform.position = new Vector3(0f, 1f, 0f);
        start.playerAnimator = Child(root, "MenuPlayerModel").AddComponent<Animator>();
        start.Logo = Child(root, "Logo");
        start.confirmSound = Sound(root, "ConfirmSound", 1f);
        start.buttonSound = Sound(root, "ButtonSound", 0.2f);
        start.notifySound = Sound(root, "NotifySound", 0.5f);

        GameObject menu = Child(root, "MenuCanvas", true);
        start.buttons = new List<TouchButton>();
        start.buttonTexts = new List<Text>();
        MenuButton(start, menu, "Continue", "Continue", StringType.Button_Continue, start.Press_ContinueButton);
        MenuButton(start, menu, "NewGame", "New Game", StringType.Button_NewGame, start.Press_NewGameButton);
        MenuButton(start, menu, "Quit", "Quit", StringType.Button_Quit, start.Press_QuitButton);
        // Continue, NewGame, Quit and Language fill buttonTexts 0 to 3. Inserting at 3 below
        // pushes the "Language" label to index 4. The buttons list keeps indices 0 to 3.
        Button language = MenuButton(start, menu, "Language", "Language", StringType.Button_Language, start.Press_LanguageButton);
        // buttonTexts[3] shows the current language's name; the label above it says "Language"
        start.buttonTexts.Insert(3, Label(language.gameObject, "LanguageName", "English"));

        GameObject warning = start.newGameWarningUI = Child(menu, "NewGameWarning", true);
        Label(warning, "WarningText", "Starting a new game will overwrite your current progress. Are you sure?", StringType.Warning_NewGame);
        AddButton(warning, "Yes", "Yes", StringType.Warning_NewGame_Yes, start.Press_NewGameButton_Yes);
        AddButton(warning, "No", "No", StringType.Warning_NewGame_No, start.Press_NewGameButton_No);
        // The true flag gathers helpers on inactive objects too. That is three: the warning text
        // and the Yes and No labels.
        start.warningHelpers = new List<LocalizationHelper>(warning.GetComponentsInChildren<LocalizationHelper>(true));

        // Activating the root wakes StartScreen only now, with every field and list filled.
        root.SetActive(true);
    }

    static Button MenuButton(StartScreen start, GameObject parent, string name, string label, StringType stringType, UnityAction press)
    {
        Button button = AddButton(parent, name, label, stringType, press);
        // Each menu button gets a TouchButton, and Click also checks that component's interactable
        // flag.
        start.buttons.Add(button.gameObject.AddComponent<TouchButton>());
        start.buttonTexts.Add(button.GetComponentInChildren<Text>(true));
        return button;
    }

    public static void BuildLevel(SceneType type, SceneType next)
    {
        GameObject root = scene = Root(type.ToString());
        // Setting sceneType before the root is activated means LevelController has it when it
        // wakes.
        root.AddComponent<LevelController>().sceneType = type;
        // From -5 to 25 gives a floor centred at x 10 and 30 wide. Entrance (0), collectable (6),
        // checkpoint (10), dark area (13) and exit (16) all stand on it.
        Floor(root, -5f, 25f);
        Teleporter(root, "Entrance", TeleporterType.Entrance, SceneType.None, 0f);

        GameObject pickup = Child(root, "Collectable");
        pickup.transform.position = new Vector3(6f, 1f, 0f);
        CircleCollider2D pickupCollider = pickup.AddComponent<CircleCollider2D>();
        pickupCollider.isTrigger = true;
        Collectable collectable = pickup.AddComponent<Collectable>();
        collectable.collectableType = CollectableType.BonusLife;
        collectable.saveType = SaveType.BonusLife_1;
        collectable.models = new List<GameObject> { Child(pickup, "Model"), Child(pickup, "Model_Potato") };

        GameObject checkpoint = Child(root, "Checkpoint");
        checkpoint.transform.position = new Vector3(10f, 1f, 0f);
        Trigger(checkpoint, 1f, 2f);
        checkpoint.AddComponent<Checkpoint>();

        Teleporter(root, "Exit", TeleporterType.Exit, next, 16f);

        GameObject map = Child(root, "MapCamera");
        // The map camera sits over the floor's centre at x 10, pulled back to z -20. Program.State
        // prints its position and orthographicSize while it is enabled.
        map.transform.position = new Vector3(10f, 0f, -20f);
        Camera mapCamera = map.AddComponent<Camera>();
        mapCamera.orthographicSize = 15f;
        PinchZoom zoom = map.AddComponent<PinchZoom>();
        zoom.myCam = mapCamera;
        zoom.camMoveSpeed = 1f;
        MapCameraHandler mapHandler = map.AddComponent<MapCameraHandler>();
        mapHandler.myCamera = mapCamera;
        mapHandler.zoomer = zoom;
        // DarkMapArea objects are built under hideGOs, so the handler gets every dark area as
        // children of one object.
        mapHandler.hideGOs = Child(root, "DarkMapAreas");
        GameObject area = Child(mapHandler.hideGOs, "DarkMapArea");
        area.transform.position = new Vector3(13f, 1f, 0f);
        Trigger(area, 2f, 4f);
        area.AddComponent<DarkMapArea>().model = Child(area, "Model");

        root.SetActive(true);
    }

    static void Floor(GameObject parent, float x0, float x1)
    {
        GameObject floor = Child(parent, "Floor");
        floor.layer = LayerMask.NameToLayer("Floor");
        // For x0 -5 and x1 25, the centre is at 10 and the size 30. A height of 1 centred at -0.5
        // puts the top surface at y 0.
        floor.transform.position = new Vector3((x0 + x1) / 2f, -0.5f, 0f);
        floor.AddComponent<BoxCollider2D>().size = new Vector2(x1 - x0, 1f);
    }

    static void Teleporter(GameObject parent, string name, TeleporterType type, SceneType connected, float x)
    {
        GameObject go = Child(parent, name);
        // The 1 by 2 trigger centred at y 1 spans y 0 to 2, standing on the floor's top.
        go.transform.position = new Vector3(x, 1f, 0f);
        Trigger(go, 1f, 2f);
        LevelTeleporter teleporter = go.AddComponent<LevelTeleporter>();
        teleporter.teleporterType = type;
        // connetedScene is the field's name as declared on LevelTeleporter.
        teleporter.connetedScene = connected;
        teleporter.modelEntrance = Child(go, "ModelEntrance");
        teleporter.animEntrance = teleporter.modelEntrance.AddComponent<Animator>();
        teleporter.modelExit = Child(go, "ModelExit");
        teleporter.animExit = teleporter.modelExit.AddComponent<Animator>();
        teleporter.modelLevel = Child(go, "ModelLevel");
        teleporter.spawnPos = Child(go, "SpawnPos");
        // With the teleporter at y 1, a local -1 puts the spawn point at world y 0, on the floor's
        // top surface.
        teleporter.spawnPos.transform.localPosition = new Vector3(0f, -1f, 0f);
    }

    static void Trigger(GameObject go, float width, float height)
    {
        BoxCollider2D box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        box.isTrigger = true;
    }

    // == BUTTONS AND TEXTS ==
    public static Button FindButton(string name)
    {
        // "Stage2" parses to 2 and returns entries[1]. "Stage" alone or "StageList" fails to parse
        // and falls through to the dictionary. "Stage-1" parses to -1 and gets null.
        if (name.StartsWith("Stage") && int.TryParse(name.Substring(5), out int n))
        {
            if (UI_SelectStageButton.me == null) return null;
            // Without the include-inactive flag, only entries active in the hierarchy are counted,
            // so N counts shown entries.
            Button[] entries = UI_SelectStageButton.me.stageList.GetComponentsInChildren<Button>();
            return n >= 1 && n <= entries.Length ? entries[n - 1] : null;
        }
        return buttons.TryGetValue(name, out Button button) ? button : null;
    }

    // Clicks the button as Unity's UI would: only while it is shown and interactable
    public static bool Click(string name)
    {
        Button button = FindButton(name);
        // A button missing, inactive, disabled or not interactable gives false, and Program then
        // prints "cannot click".
        if (button == null || !button.isActiveAndEnabled || !button.interactable) return false;
        TouchButton touch = button.GetComponent<TouchButton>();
        // Menu buttons carry a TouchButton with its own interactable flag, and both flags must
        // allow the click.
        if (touch != null && !touch.interactable) return false;
        // This runs the listener AddButton attached, directly in the current frame.
        button.onClick.Invoke();
        return true;
    }

    public static List<string> VisibleTexts()
    {
        List<string> texts = new List<string>();
        // Canvas texts come before scene texts, each in hierarchy order. A null root is skipped,
        // so texts still work before any scene is built.
        foreach (GameObject root in new[] { canvas, scene })
            if (root != null)
                foreach (Text text in root.GetComponentsInChildren<Text>())
                    if (text.enabled && text.text != "") texts.Add(text.text);
        return texts;
    }

    static Button AddButton(GameObject parent, string name, string label, StringType stringType, UnityAction press)
    {
        GameObject go = Child(parent, name, true);
        go.AddComponent<Image>();
        Button button = go.AddComponent<Button>();
        button.onClick.AddListener(press);
        Label(go, "Label", label, stringType);
        // The key is the object name, not the label, so "PotatoMode" is clicked by that name
        // whatever its text reads.
        buttons[name] = button;
        return button;
    }

    static Slider AddSlider(GameObject parent, string name, float min, float max, UnityAction<float> change, out Text label)
    {
        // The object is named with "Slider" appended, but the dictionary key and the label text
        // are the bare name. "X" gives object "XSlider", key "X" and label "X".
        GameObject go = Child(parent, name + "Slider", true);
        Slider slider = go.AddComponent<Slider>();
        slider.minValue = min;
        slider.maxValue = max;
        slider.onValueChanged.AddListener(change);
        label = Label(go, "Label", name);
        sliders[name] = slider;
        return slider;
    }

    static Text Label(GameObject parent, string name, string text, StringType stringType = StringType.None)
    {
        GameObject go = Child(parent, name, true);
        Text label = go.AddComponent<Text>();
        label.text = text;
        // A LocalizationHelper is added only when a StringType is given, so labels made with None
        // keep their literal text unless game code changes it.
        if (stringType != StringType.None) go.AddComponent<LocalizationHelper>().stringType = stringType;
        return label;
    }

    // a sound effect object: switched on to play
    static GameObject Sound(GameObject parent, string name, float length)
    {
        GameObject go = Child(parent, name);
        // Each sound object gets its own clip of the given length, named after the object.
        go.AddComponent<AudioSource>().clip = AudioClip.Create(name, length);
        return go;
    }

    // == OBJECTS ==
    static GameObject Root(string name)
    {
        GameObject go = new GameObject(name);
        // Every root starts inactive, so components added beneath it wait until the builder
        // activates the root.
        go.SetActive(false);
        return go;
    }

    static GameObject Child(GameObject parent, string name, bool rect = false)
    {
        GameObject go = new GameObject(name);
        // With worldPositionStays false, the new child takes its local position relative to the
        // parent. Builders that set transform.position afterwards choose world coordinates.
        go.transform.SetParent(parent.transform, false);
        // The RectTransform is added after SetParent, and only for UI objects that ask for it.
        if (rect) go.AddComponent<RectTransform>();
        return go;
    }
}
