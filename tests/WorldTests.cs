// Enemies, bosses and level scripts, puzzle elements, map, camera and screen effects,
// and buildings: the objects a level would hold, built into a level scene before it wakes.
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Builds small level scenes in code and drives them frame by frame to check enemies and spawners,
/// boss and level scripts, switches, doors, force fields, the map, camera and screen effects, and
/// buildings. Level registers a scene builder, loads that scene through SceneController and runs
/// its intro, so the build callback places objects under a root that stays inactive until every
/// reference is set. The static helpers create GameObjects with colliders, bodies and preset
/// components, and take prefabs from Engine.CreatePrefab. Tests then hold inputs or call game
/// methods, advance time with Engine.Run or Engine.Frame, and assert on component state, positions,
/// hit points, lives and music volumes.
/// </summary>
public class WorldTests : GameTest
{
    // == LEVEL AND OBJECTS ==
    // World.Start, then the scene of the given type built as a level with controller T (floor x=-5..25, player at
    // x=0) and the extra objects, loaded and run through its intro
    T Level<T>(Action<GameObject, T> build, SceneType type = SceneType.Stage_1_1) where T : LevelController
    {
        // The world is started and run briefly before the scene is registered, because the load at
        // the end goes through SceneController.me.
        World.Start();
        Engine.Run(0.1f);
        T lc = null;
        // The builder is registered under the scene type's name, so LoadScene(type) below runs
        // this lambda. lc is captured and is only filled in when the lambda runs, so it stays null
        // until the load.
        Engine.RegisterScene(type.ToString(), () =>
        {
            // The root also becomes World.scene, which Connections and the tests search and parent
            // their own objects to.
            GameObject root = World.scene = Go(type.ToString(), null);
            // Components added to an inactive object get no Awake or OnEnable until it is
            // activated. Deactivating the root first means T and everything build adds wake up
            // together at the SetActive(true) below, with all their fields already assigned.
            root.SetActive(false);
            lc = root.AddComponent<T>();
            lc.sceneType = type;
            // The floor is centred at x=10 with a width of 30, so it spans x -5..25. With its
            // centre at y=-0.5 and a height of 1, its top is at y=0.
            Box(Go("Floor", root, 10f, -0.5f), 30f, 1f).layer = LayerMask.NameToLayer("Floor");
            build(root, lc);
            root.SetActive(true);
            // The respawn point is set after activation, at (0,1), just above the floor top.
            lc.SetRespawnPosition(new Vector3(0f, 1f, 0f));
        });
        SceneController.me.LoadScene(type);
        // Eight seconds are run so the intro is over before any test acts.
        Engine.Run(8f);
        return lc;
    }

    /// <summary>
    /// The transform is parented with worldPositionStays false before the position is assigned, so
    /// x and y are world coordinates. For example, Go("Model", door, 8, 1) inside a door at x=8
    /// lands at world x=8, not x=16.
    /// </summary>
    static GameObject Go(string name, GameObject parent, float x = 0f, float y = 0f)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        go.transform.position = new Vector3(x, y, 0f);
        return go;
    }

    /// <summary>
    /// Returns the same GameObject, so the call can be chained into AddComponent or used as a door
    /// model.
    /// </summary>
    static GameObject Box(GameObject go, float w, float h, bool trigger = false)
    {
        BoxCollider2D box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(w, h);
        box.isTrigger = trigger;
        return go;
    }

    /// <summary>
    /// A kinematic body is neither pulled by gravity nor pushed by contacts, so enemies built with
    /// this helper move only where their scripts move them.
    /// </summary>
    static Rigidbody2D Body(GameObject go, float w, float h, bool kinematic = false)
    {
        Box(go, w, h);
        Rigidbody2D rb = go.AddComponent<Rigidbody2D>();
        rb.isKinematic = kinematic;
        return rb;
    }

    /// <summary>
    /// xy is read in (x, y) pairs, so it must hold an even count; an odd count indexes past the end
    /// on the last pair. For example, Points(root, 2, 5, 6, 5) gives points at (2,5) and (6,5).
    /// </summary>
    static List<GameObject> Points(GameObject parent, params float[] xy)
    {
        List<GameObject> points = new List<GameObject>();
        for (int i = 0; i < xy.Length; i += 2) points.Add(Go("Point", parent, xy[i], xy[i + 1]));
        return points;
    }

    /// <summary>
    /// The cast needs type to derive from Enemy_Base; any other type throws InvalidCastException.
    /// The enemy character gets hp, and the waypoint list starts empty because spawners supply the
    /// paths.
    /// </summary>
    static GameObject EnemyPrefab(string name, float hp = 2f, bool boss = false, Type type = null)
    {
        GameObject e = Engine.CreatePrefab(name);
        Body(e, 1f, 1f, true);
        e.AddComponent<EnemyCharacter>().hp = hp;
        Enemy_Base eb = (Enemy_Base)e.AddComponent(type ?? typeof(Enemy_Base));
        eb.wayPoints = new List<GameObject>();
        eb.isBoss = boss;
        return e;
    }

    /// <summary>
    /// The 1x2 trigger centred at (x,1) covers y 0..2 above the floor top, so the walking player
    /// enters it. Each path adds one spawn info with the same prefab, so the number of enemies
    /// equals the number of paths. With spawnAutomatically false, the tests expect spawning only
    /// when the player walks in.
    /// </summary>
    static EnemySpawner Spawner(GameObject parent, float x, GameObject prefab, SpawnCycle cycle, params List<GameObject>[] paths)
    {
        EnemySpawner spawner = Box(Go("Spawner", parent, x, 1f), 1f, 2f, true).AddComponent<EnemySpawner>();
        spawner.spawnAutomatically = false;
        spawner.spawnCycle = cycle;
        spawner.infos = new List<EnemySpawnInfo>();
        foreach (List<GameObject> path in paths) spawner.infos.Add(new EnemySpawnInfo(prefab, null, 0f, path));
        return spawner;
    }

    /// <summary>
    /// The tag decides which side the shot belongs to. A gravity scale of 0 keeps the dynamic body
    /// flying straight along whatever velocity it is given.
    /// </summary>
    static GameObject ShotPrefab(string name, string tag)
    {
        GameObject shot = Engine.CreatePrefab(name);
        shot.tag = tag;
        Body(shot, 0.2f, 0.2f).gravityScale = 0f;
        shot.AddComponent<Shot>().models = new List<GameObject>();
        return shot;
    }

    /// <summary>
    /// Maps each spawn slot to its current enemy and drops empty slots and dead characters. The ==
    /// null comparison uses Unity's overloaded equality, so destroyed enemies are dropped as well.
    /// </summary>
    static List<Enemy_Base> Living(EnemySpawner spawner) => spawner.infos.ConvertAll(i => i.myEnemy).FindAll(e => e != null && !e.myChar.isDead);

    /// <summary>
    /// Counts Connection components anywhere under the scene. The tests expect 2 for a full
    /// three-enemy formation.
    /// </summary>
    static int Connections() => World.scene.GetComponentsInChildren<Connection>().Length;

    /// <summary>
    /// The model starts at closePos height y=1 and openPos is at y=3.5. The tests read the door
    /// state from the model's y: 3.5 when open, 1 when closed. A securityLevel of 0 is the default.
    /// </summary>
    static Door Door(GameObject parent, float x, bool startOpen, int securityLevel = 0)
    {
        GameObject go = Go("Door", parent, x, 1f);
        Door door = go.AddComponent<Door>();
        door.model = Box(Go("Model", go, x, 1f), 1f, 2f);
        door.openPos = Go("OpenPos", go, x, 3.5f).transform;
        door.closePos = Go("ClosePos", go, x, 1f).transform;
        door.startOpen = startOpen;
        door.securityLevel = securityLevel;
        door.mySwitches = new List<Switch>();
        door.enemySpawners = new List<EnemySpawner>();
        return door;
    }

    /// <summary>
    /// The tests read whether a Brizzel is switched on from instaDeath.activeSelf, a thin 0.4x2
    /// trigger that carries Instadeath.
    /// </summary>
    static Brizzel Brizzel(GameObject parent, float x)
    {
        GameObject go = Go("Brizzel", parent, x, 1f);
        Brizzel brizzel = go.AddComponent<Brizzel>();
        brizzel.instaDeath = Box(Go("Instadeath", go, x, 1f), 0.4f, 2f, true);
        brizzel.instaDeath.AddComponent<Instadeath>();
        brizzel.brizzelLine = Go("Line", go, x, 1f);
        return brizzel;
    }

    /// <summary>
    /// The boss gets 10 hp and isBoss, so a ChangeHP(-10) kills it in one step. Its killed and
    /// explode effects come from fresh prefabs, and its animator list starts empty.
    /// </summary>
    static GameObject BossPrefab()
    {
        GameObject boss = EnemyPrefab("Boss", 10f, true);
        EnemyCharacter ec = boss.GetComponent<EnemyCharacter>();
        ec.bossKilledEffect = Engine.CreatePrefab("BossKilled");
        ec.bossExplodeEffect = Engine.CreatePrefab("BossExplode");
        ec.effectSpawnPos = Go("EffectPos", boss);
        ec.allAnimators = new List<Animator>();
        return boss;
    }

    /// <summary>
    /// Indexes allSources by the enum's integer value, so the order of the sources has to match the
    /// order of MusicType.
    /// </summary>
    static float Music(MusicType type) => MusicFader.me.allSources[(int)type].volume;

    // == ENEMIES ==
    [Fact]
    public void Job11_SpawnerFormationSpawnsAndEnemyAreaWakesShooter()
    {
        EnemySpawner spawner = null;
        Enemy_Base guard = null;
        Enemy_Shooter waves = null;
        Level<LevelController>((root, lc) =>
        {
            // The turret sits at (-4,6), behind the player's start and outside any EnemyArea, so
            // only the explicit Shoot call further down makes it fire.
            GameObject turret = Go("Turret", root, -4f, 6f);
            Body(turret, 1f, 1f, true);
            turret.AddComponent<EnemyCharacter>();
            turret.AddComponent<Enemy_Base>().wayPoints = new List<GameObject>();
            waves = turret.AddComponent<Enemy_Shooter>();
            waves.shootAutomatically = false;
            // Two spawn points with nAttacks 4, 0.1 s between shots and 1 s between attacks.
            waves.attacks = new List<EnemyAttackPattern> { new EnemyAttackPattern { shotPrefab = ShotPrefab("TurretShot", "EnemyShot"), shotSpawnPos = Points(turret, -4f, 7f, -3f, 7f), nAttacks = 4, shotSpeed = 1f, shotIntervalDuration = 0.1f, attackIntervalDuration = 1f } };

            GameObject prefab = EnemyPrefab("Enemy");
            // Three paths, each offset by 1 in x and each running 4 units right, so the three
            // enemies keep their 1-unit spacing as they move.
            spawner = Spawner(root, 3f, prefab, SpawnCycle.Formation, Points(root, 2f, 5f, 6f, 5f), Points(root, 3f, 5f, 7f, 5f), Points(root, 4f, 5f, 8f, 5f));

            GameObject shooter = Go("Guard", root, 12f, 3f);
            Body(shooter, 1f, 1f, true);
            shooter.AddComponent<EnemyCharacter>();
            guard = shooter.AddComponent<Enemy_Base>();
            // The guard stands at (12,3) on its first waypoint; its second waypoint is 2 units
            // higher.
            guard.wayPoints = Points(root, 12f, 3f, 12f, 5f);
            Enemy_Shooter es = shooter.AddComponent<Enemy_Shooter>();
            es.shotCD = 0.5f;
            es.attacks = new List<EnemyAttackPattern> { new EnemyAttackPattern { shotPrefab = ShotPrefab("EnemyShot", "EnemyShot"), shotSpawnPos = Points(shooter, 11f, 2f), nAttacks = 1, shotSpeed = 10f, targetPlayer = true } };
            // The 6x4 area centred at (12,1) covers x 9..15, well ahead of the player's start at
            // x=0.
            EnemyArea area = Box(Go("EnemyArea", root, 12f, 1f), 6f, 4f, true).AddComponent<EnemyArea>();
            area.enemies = new List<Enemy_Base> { guard };
            area.canons = new List<Canon>();
        });
        // Nothing is out before the player reaches the spawner trigger at x=3.
        Assert.Empty(Living(spawner));
        Hold("Horizontal", 0.5f);
        List<Enemy_Base> spawned = Living(spawner);
        Assert.Equal(3, spawned.Count);
        // Three formation enemies are joined by two connections, one for each neighbouring pair.
        Assert.Equal(2, Connections());
        float x0 = spawned[0].transform.position.x;
        Engine.Run(0.5f);
        Assert.True(spawned[0].transform.position.x > x0, "formation enemies move along their waypoints");

        Vector3 guardPos = guard.transform.position;
        Engine.Run(1f);
        // While the player is still outside the area, the guard stays exactly where it is.
        Assert.Equal(guardPos, guard.transform.position);
        // 5 hp is the player's untouched value in these tests.
        Assert.Equal(5f, PlayerCharacter.me.hp);
        // Holding for another 1.5 s carries the player into the guard's area at x 9..15.
        Hold("Horizontal", 1.5f);
        Engine.Run(1.5f);
        Assert.NotEqual(guardPos, guard.transform.position);
        Assert.True(PlayerCharacter.me.hp < 5f, "the woken shooter hits the player");

        Func<int> turretShots = () => Array.FindAll(World.scene.GetComponentsInChildren<Shot>(), s => s.name.StartsWith("TurretShot")).Length;
        waves.Shoot();                              // a wave is a shot from each spawn point; the pause comes between waves
        Engine.Run(0.5f);
        // After 0.5 s, one wave of two shots (one per spawn point) exists. The 1 s attack interval
        // brings the second wave before 1.5 s, so the count reaches 4.
        Assert.Equal(2, turretShots());
        Engine.Run(1f);
        Assert.Equal(4, turretShots());
    }

    [Fact]
    public void Job11_FormationRespawnsMissingEnemiesAndReportsAllDefeatedOnce()
    {
        EnemySpawner spawner = null;
        Door door = null;
        Level<LevelController>((root, lc) =>
        {
            spawner = Spawner(root, 3f, EnemyPrefab("Enemy", 1f), SpawnCycle.Formation, Points(root, 2f, 5f, 6f, 5f), Points(root, 3f, 5f, 7f, 5f), Points(root, 4f, 5f, 8f, 5f));
            // The door starts open and is tied to the spawner. The test expects it to close when
            // the spawner fires and to open again once every enemy is defeated.
            door = Door(root, 12f, true);
            door.enemySpawners.Add(spawner);
        });
        int reports = 0;
        spawner.OnAllEnemiesDefeated += () => reports++;
        Assert.True(door.isOpen);
        Hold("Horizontal", 0.5f);
        Assert.False(door.isOpen);

        Enemy_Base middle = spawner.infos[1].myEnemy;
        // These enemies have 1 hp, so ChangeHP(-1) kills the middle one.
        middle.myChar.ChangeHP(-1f);
        Engine.Frame();
        Assert.Equal(2, Living(spawner).Count);
        // With the middle enemy gone, one connection is left.
        Assert.Equal(1, Connections());
        // Within 0.6 s the formation refills slot 1 with a new enemy. The delta of 1 at precision
        // 1 checks that the new enemy is placed back at the formation's 1-unit spacing from slot
        // 0.
        Engine.Run(0.6f);
        List<Enemy_Base> living = Living(spawner);
        Assert.Equal(3, living.Count);
        Assert.NotSame(middle, spawner.infos[1].myEnemy);
        Assert.Equal(1f, spawner.infos[1].myEnemy.transform.position.x - spawner.infos[0].myEnemy.transform.position.x, 1);
        Assert.Equal(2, Connections());
        // A refilled formation does not count as defeated, so no report has been made yet.
        Assert.Equal(0, reports);

        TimeFreezer.me.ToggleTimeFreeze(true);
        // GetRange(0, 2) kills the first two living enemies, leaving one; with no pair left, the
        // expected connection count becomes 0.
        foreach (Enemy_Base e in Living(spawner).GetRange(0, 2)) e.myChar.ChangeHP(-1f);
        TimeFreezer.me.ToggleTimeFreeze(true, FreezeReason.Menu);
        TimeFreezer.me.ToggleTimeFreeze(false);     // two die while a menu keeps time frozen...
        TimeFreezer.me.ToggleTimeFreeze(false, FreezeReason.Menu);
        TimeFreezer.me.ToggleTimeFreeze(true);
        TimeFreezer.me.ToggleTimeFreeze(false);     // ...and the next unfreeze updates their connections
        Engine.Frame();
        Assert.Equal(0, Connections());
        Engine.Run(0.6f);
        Connection[] connections = World.scene.GetComponentsInChildren<Connection>();
        Assert.Equal(2, connections.Length);
        TimeFreezer.me.ToggleTimeFreeze(true);
        TimeFreezer.me.ToggleTimeFreeze(false);     // a later unfreeze leaves the respawned formation's connections be
        Engine.Frame();
        // Assert.Equal compares the two arrays element by element, so the very same Connection
        // objects must remain rather than rebuilt ones.
        Assert.Equal(connections, World.scene.GetComponentsInChildren<Connection>());

        // All three are killed together. One second later nothing has refilled, the event has
        // fired exactly once, and the door has reopened.
        foreach (Enemy_Base e in Living(spawner)) e.myChar.ChangeHP(-1f);
        Engine.Run(1f);
        Assert.Empty(Living(spawner));
        Assert.Equal(1, reports);
        Assert.True(spawner.hasAllEnemiesDefeated);
        Assert.Equal(0, Connections());
        Assert.True(door.isOpen);
    }

    // == BOSSES AND LEVEL SCRIPTS ==
    LC_Stage_1_Boss BossLevel() => Level<LC_Stage_1_Boss>((root, lc) =>
    {
        lc.door_entrance = Door(root, -2f, true);
        lc.door_exit = Door(root, 14f, false);
        lc.doorBrizzel = new List<Brizzel> { Brizzel(root, -3f) };
        lc.bossSpawnEvent = Spawner(root, 3f, BossPrefab(), SpawnCycle.AllAtOnce, Points(root, 8f, 3f, 8f, 6f));
    }, SceneType.Stage_1_Boss);

    [Fact]
    public void Job12_BossFightStartsSwitchesMusicAndIsWon()
    {
        LC_Stage_1_Boss lc = BossLevel();
        Assert.True(lc.door_entrance.isOpen);
        Assert.False(lc.door_exit.isOpen);
        Assert.False(lc.doorBrizzel[0].instaDeath.activeSelf);
        Assert.True(Music(MusicType.Level) > 0f);

        // Walking into the trigger at x=3 spawns the boss. The test expects both doors shut and
        // the barrier's instadeath on.
        Hold("Horizontal", 0.5f);
        Enemy_Base boss = lc.bossSpawnEvent.infos[0].myEnemy;
        Assert.NotNull(boss);
        Assert.False(lc.door_entrance.isOpen);
        Assert.False(lc.door_exit.isOpen);
        Assert.True(lc.doorBrizzel[0].instaDeath.activeSelf);
        // After 2.5 s the level music is silent and the boss music is playing.
        Engine.Run(2.5f);
        Assert.Equal(0f, Music(MusicType.Level));
        Assert.True(Music(MusicType.Boss) > 0f);

        // -10 equals BossPrefab's hp, so this kills the boss in one step.
        boss.myChar.ChangeHP(-10f);
        Engine.Frame();
        Assert.True(lc.door_entrance.isOpen);
        Assert.True(lc.door_exit.isOpen);
        Assert.False(lc.doorBrizzel[0].instaDeath.activeSelf);
        Assert.True(CameraEffects.me.flashWhite.activeSelf);
        Engine.Run(6f);
        // Assert.Null would test the plain reference, which stays set after Destroy. Unity's
        // overloaded == reports a destroyed object as null, so this checks that the boss is gone.
        Assert.True(boss == null);
        Assert.True(lc.bossSpawnEvent.hasAllEnemiesDefeated);
        Assert.Equal(0f, Music(MusicType.Boss));
        Assert.True(Music(MusicType.Level) > 0f);
    }

    [Fact]
    public void Job12_PlayerDeathResetsBossFightWhichStartsAgain()
    {
        LC_Stage_1_Boss lc = BossLevel();
        Hold("Horizontal", 0.5f);
        Enemy_Base boss = lc.bossSpawnEvent.infos[0].myEnemy;
        Engine.Run(2.5f);
        // Lives are read before the death, so the check afterwards expects exactly one fewer.
        float lives = PlayerResources.me.GetValue(ResourceType.Lives);
        PlayerCharacter.me.Kill();
        Engine.Run(6f);
        Assert.Equal(lives - 1f, PlayerResources.me.GetValue(ResourceType.Lives));
        Assert.True(boss == null);
        // hasSpawned goes back to false, which lets the same trigger start the fight again below.
        Assert.False(lc.bossSpawnEvent.hasSpawned);
        Assert.True(lc.door_entrance.isOpen);
        Assert.False(lc.door_exit.isOpen);
        Assert.False(lc.doorBrizzel[0].instaDeath.activeSelf);
        Assert.Equal(0f, Music(MusicType.Boss));
        Assert.True(Music(MusicType.Level) > 0f);

        Hold("Horizontal", 0.5f);
        Assert.NotNull(lc.bossSpawnEvent.infos[0].myEnemy);
        // The second walk-in brings a new boss object, not the old one.
        Assert.NotSame(boss, lc.bossSpawnEvent.infos[0].myEnemy);
        Assert.False(lc.door_entrance.isOpen);
    }

    // a shot entering the trigger of LC_Stage_1_MiniBoss does not start its event, the player does
    [Fact]
    public void Job12_MiniBossEventStartsOnlyWhenThePlayerEnters()
    {
        LC_Stage_1_MiniBoss lc = Level<LC_Stage_1_MiniBoss>((root, l) =>
        {
            // The trigger sits on the level root itself, offset to (6,1) with size 1x2, so it
            // covers x 5.5..6.5.
            BoxCollider2D trigger = root.AddComponent<BoxCollider2D>();
            trigger.isTrigger = true;
            trigger.offset = new Vector2(6f, 1f);
            trigger.size = new Vector2(1f, 2f);
            l.door_entrance = Door(root, -2f, true);
            l.door_exit = Door(root, 14f, false);
            l.doorBrizzel = new List<Brizzel> { Brizzel(root, -3f) };
            l.otherBrizzelMainGO = Go("OtherBrizzel", root);
            l.fightActiveModels = Go("FightActive", root);
            l.fightInactiveModels = Go("FightInactive", root);
            l.cameraMovePositions = Points(root, 8f, 4f);
            // The spawner is placed at x=30, out of the player's reach, so only the level script
            // can make the boss spawn.
            l.bossSpawner = Spawner(root, 30f, BossPrefab(), SpawnCycle.AllAtOnce, Points(root, 8f, 3f, 8f, 6f));
            l.otherSpawners = new List<EnemySpawner>();
        }, SceneType.Stage_1_MiniBoss);
        Assert.False(lc.fightActiveModels.activeSelf);

        // The shot starts at (3,1.5), inside the trigger's height, and flies right.
        GameObject shot = UnityEngine.Object.Instantiate(ShotPrefab("Shot", "PlayerShot"), new Vector3(3f, 1.5f, 0f), Quaternion.identity);
        shot.GetComponent<Shot>().Initialize(Vector2.right);
        Engine.Run(0.5f);
        // Past x=7 the shot has crossed the trigger at x 5.5..6.5, yet the entrance stays open and
        // the boss has not spawned.
        Assert.True(shot.transform.position.x > 7f);
        Assert.True(lc.door_entrance.isOpen);
        Assert.False(lc.bossSpawner.hasSpawned);

        // Walking for 1.2 s brings the player into the trigger.
        Hold("Horizontal", 1.2f);
        Assert.False(lc.door_entrance.isOpen);
        Assert.True(lc.doorBrizzel[0].instaDeath.activeSelf);
        // The boss appears within 2 s after the doors have shut.
        Engine.Run(2f);
        Assert.True(lc.bossSpawner.hasSpawned);
        Assert.True(lc.fightActiveModels.activeSelf);
        Assert.False(lc.fightInactiveModels.activeSelf);
    }

    [Fact]
    public void Job12_WormBossFirstPhaseWonLeadsIntoTheWormButNotWhenThePlayerDies()
    {
        LC_Stage_2_Boss lc = Level<LC_Stage_2_Boss>((root, l) =>
        {
            l.door_entrance = Door(root, -2f, true);
            l.door_exit = Door(root, 14f, false);
            l.ModelsP1 = Go("ModelsP1", root);
            l.ModelsP2 = Go("ModelsP2", root);
            l.smallHoles = new List<Animator>();
            l.mainHole = Go("MainHole", root).AddComponent<Animator>();
            l.wormModel = Go("Worm", root);
            // The worm uses the Enemy_WormBoss_P1 subclass with 2 hp and an empty pattern list.
            GameObject worm = EnemyPrefab("Worm", 2f, false, typeof(Enemy_WormBoss_P1));
            worm.GetComponent<Enemy_WormBoss_P1>().allPatterns = new List<EnemyAttackPattern>();
            l.P1_BossSpawner = Spawner(root, 3f, worm, SpawnCycle.AllAtOnce, Points(root, 8f, 3f));
            // Phase 2's spawner is also at x=30, so only the level script can fire it.
            l.P2_BossSpawner = Spawner(root, 30f, EnemyPrefab("Worm_P2"), SpawnCycle.AllAtOnce, Points(root, 8f, 3f));
        }, SceneType.Stage_2_Boss);
        Hold("Horizontal", 0.5f);
        Assert.NotNull(lc.P1_BossSpawner.infos[0].myEnemy);
        Assert.False(lc.door_entrance.isOpen);
        PlayerCharacter.me.Kill();
        // Ten seconds cover the death and the respawn. The test expects 2 lives left and the first
        // phase reset, with phase 2 untouched.
        Engine.Run(10f);
        Assert.Equal(2f, PlayerResources.me.GetValue(ResourceType.Lives));
        Assert.True(lc.door_entrance.isOpen);
        Assert.False(lc.ModelsP2.activeSelf);
        Assert.False(lc.P2_BossSpawner.hasSpawned);

        Hold("Horizontal", 0.5f);
        // -2 equals the worm's hp, ending phase 1. Within 7 s the phase-2 models replace the
        // phase-1 ones and the P2 spawner has fired.
        lc.P1_BossSpawner.infos[0].myEnemy.myChar.ChangeHP(-2f);
        Engine.Run(7f);
        Assert.True(lc.ModelsP2.activeSelf);
        Assert.False(lc.ModelsP1.activeSelf);
        Assert.True(lc.P2_BossSpawner.hasSpawned);
    }

    [Fact]
    public void Job12_TechBeastShootsItsSecondPhasePatternsBelowHalfHP()
    {
        EnemySpawner spawner = null;
        Level<LevelController>((root, lc) =>
        {
            GameObject prefab = EnemyPrefab("TechBeast", 10f, false, typeof(Enemy_TechBeastBoss));
            Enemy_TechBeastBoss beast = prefab.GetComponent<Enemy_TechBeastBoss>();
            beast.miniGunRotator = Go("Minigun", prefab).AddComponent<Rotator>();
            beast.addAnimator = Go("Add", prefab).AddComponent<Animator>();
            beast.activateInPhase2 = new List<GameObject>();
            beast.deactivateInPhase2 = new List<GameObject>();
            // Each waypoint gets a single attack, followed by a 0.5 s pause.
            beast.nAttacksAtWP = 1;
            beast.attackPauseDuration = 0.5f;
            // Every pattern shoots from (9,2) and has no forbidden waypoints; only the pattern
            // with idx 2 aims at the player.
            Func<int, EnemyAttackPattern> pattern = idx => new EnemyAttackPattern { shotPrefab = ShotPrefab("Shot" + idx, "EnemyShot"), shotSpawnPos = Points(root, 9f, 2f),
                forbiddenWPs = new List<int>(), nAttacks = 1, shotSpeed = 10f, idx = idx, targetPlayer = idx == 2 };
            beast.allPatterns = new List<EnemyAttackPattern> { pattern(0) };      // phase 1 shoots upwards, phase 2's minigun at the player
            beast.patternsP2 = new List<EnemyAttackPattern> { pattern(2) };
            spawner = Spawner(root, 3f, prefab, SpawnCycle.AllAtOnce, Points(root, 8f, 3f, 10f, 3f));
        });
        Hold("Horizontal", 0.5f);
        // ChangeHP(-6) takes the beast from 10 to 4 hp, below half. The player being hit within 3
        // s then shows the phase-2 pattern in use, because the phase-1 pattern does not aim at the
        // player.
        spawner.infos[0].myEnemy.myChar.ChangeHP(-6f);
        Engine.Run(3f);
        Assert.True(PlayerCharacter.me.hp < 5f);
    }

    // runs the frames and gives the camera's highest position among them: where a flight up ended, seen in its last frame
    static Vector3 HighestCamera(int frames)
    {
        // Starting from zero means a camera that never rises above y=0 gives Vector3.zero.
        Vector3 top = Vector3.zero;
        for (int i = 0; i < frames; i++)
        {
            Engine.Frame();
            // Only a strictly higher y replaces the stored position, so the first frame that
            // reaches the top is the one kept.
            if (Camera.main.transform.position.y > top.y) top = Camera.main.transform.position;
        }
        return top;
    }

    [Fact]
    public void Job12_Stage2_4SwitchOpensItsDoorWhileTheCameraShowsIt()
    {
        LC_Stage_2_4 lc = Level<LC_Stage_2_4>((root, l) =>
        {
            // Door 1 and its switch at x=22 are out of the player's reach. Switch 2 at x=3 lies on
            // the player's path, and its camera position is (8,4).
            l.door_1 = Door(root, 20f, false);
            l.switch_1 = Pressure(root, 22f);
            l.cameraPos_1 = Go("CameraPos_1", root, 20f, 8f);
            l.door_2 = Door(root, 8f, false);
            l.switch_2 = Pressure(root, 3f);
            l.cameraPos_2 = Go("CameraPos_2", root, 8f, 4f);
        }, SceneType.Stage_2_4);
        Hold("Horizontal", 0.5f);
        // The expected z is -camZOffset, so the camera's own depth offset replaces the target's z
        // of 0.
        Assert.Equal(new Vector3(8f, 4f, -CameraMover.me.camZOffset), HighestCamera(150));    // it flew to door 2's view
        Assert.True(lc.door_2.isOpen);
        Assert.False(lc.door_1.isOpen);
    }

    static MovingPlatform Platform(GameObject parent, string name, float x, float y, float toX)
    {
        // A 1x2 trigger with two waypoints at the same height, running once from x to toX after
        // the player lands on it.
        MovingPlatform platform = Box(Go(name, parent, x, y), 1f, 2f, true).AddComponent<MovingPlatform>();
        platform.wayPoints = Points(parent, x, y, toX, y);
        platform.startOnPlayerLanding = true;
        platform.platformType = PlatformType.Once;
        platform.antriebGOs = new List<GameObject>();
        platform.potatoAntriebGOs = new List<GameObject>();
        platform.linePrefabs = new List<GameObject>();
        return platform;
    }

    [Fact]
    public void Job12_Stage2_5StartPlatformSetsOffCameraPlatformsAndBrizzlers()
    {
        MovingPlatform moving = null;
        LC_Stage_2_5 lc = Level<LC_Stage_2_5>((root, l) =>
        {
            // The start platform runs from x 3 to 5. The moving platform sits under platformMainGO
            // at (15,3) and runs to x=18.
            l.startMovingPlatform = Platform(root, "StartPlatform", 3f, 1f, 5f);
            l.platformMainGO = Go("Platforms", root);
            moving = Platform(Go("Platform_1", l.platformMainGO), "MovingPlatform", 15f, 3f, 18f);
            l.camPosition = Go("CamPosition", root, 12f, 6f);
            l.randBrizzler = new List<Brizzel> { Brizzel(root, 22f) };
        }, SceneType.Stage_2_5);
        Assert.False(lc.randBrizzler[0].instaDeath.activeSelf);
        Hold("Horizontal", 0.5f);
        // Within 350 frames the camera has risen to (12,6), the moving platform has finished at
        // x=18, and the barrier's instadeath is on.
        Assert.Equal(new Vector3(12f, 6f, -CameraMover.me.camZOffset), HighestCamera(350));
        Assert.Equal(18f, moving.transform.position.x);
        Assert.True(lc.randBrizzler[0].instaDeath.activeSelf);

        // StartEvent is called directly to restart the event without landing on the platform
        // again.
        lc.StartEvent();
        PlayerCharacter.me.Kill();                  // a death within 5 s of the start keeps them off
        Engine.Run(6f);
        Assert.False(lc.randBrizzler[0].instaDeath.activeSelf);
    }

    // == PUZZLE ELEMENTS ==
    static Switch_Pressure Pressure(GameObject parent, float x)
    {
        // The 1x0.5 trigger centred at y=0.25 covers y 0..0.5 on top of the floor.
        // catchCompanionCube starts false, and only the cube test turns it on.
        GameObject go = Box(Go("Switch", parent, x, 0.25f), 1f, 0.5f, true);
        Switch_Pressure s = go.AddComponent<Switch_Pressure>();
        s.activeGO = Go("Active", go);
        s.inactiveGO = Go("Inactive", go);
        s.catchCompanionCube = false;
        return s;
    }

    static Kraftfeld Field(GameObject parent, float x, float y, float w, float h, float angle)
    {
        GameObject go = Box(Go("Kraftfeld", parent, x, y), w, h, true);
        // Rotating about z turns the field's local up axis: at -90 degrees, up (0,1) becomes
        // (1,0), pointing along +x.
        go.transform.rotation = Quaternion.Euler(0f, 0f, angle);
        Kraftfeld field = go.AddComponent<Kraftfeld>();
        field.kraftfeldType = KraftfeldType.Linear;
        field.mySwitches = new List<Switch>();
        return field;
    }

    [Fact]
    public void Job13_PressureSwitchOpensDoorTurnsGearAndTogglesForceField()
    {
        Switch_Pressure button = null;
        Door door = null;
        SwitchedRotator gear = null;
        Kraftfeld field = null;
        Level<LevelController>((root, lc) =>
        {
            button = Pressure(root, 3f);
            door = Door(root, 8f, false);
            door.mySwitches.Add(button);
            // The gear turns a further 90 degrees on each switch change, so the test expects 90
            // after the press and 180 after the release.
            gear = Go("Gear", root, 10f, 4f).AddComponent<SwitchedRotator>();
            gear.degree = 90f;
            gear.switches = new List<Switch> { button };
            field = Field(root, 12f, 3f, 2f, 2f, 0f);
            // The field is wired to the same button, so its collider is off while the button is
            // pressed.
            field.mySwitches.Add(button);
        });
        Assert.False(door.isOpen);
        Assert.True(field.myColl.enabled);
        Assert.True(button.inactiveGO.activeSelf);

        Hold("Horizontal", 0.5f);
        Engine.Run(0.6f);
        Assert.True(button.activeGO.activeSelf);
        Assert.False(button.inactiveGO.activeSelf);
        Assert.True(door.isOpen);
        // 3.5 is openPos's height, and 1 is closePos's height.
        Assert.Equal(3.5f, door.model.transform.position.y, 3);
        Assert.Equal(90f, gear.transform.eulerAngles.z, 1);
        Assert.False(field.myColl.enabled);

        // The -1 holds the axis the other way, so the player walks back off the switch.
        Hold("Horizontal", 0.4f, -1f);
        Engine.Run(0.6f);
        Assert.False(button.activeGO.activeSelf);
        Assert.False(door.isOpen);
        Assert.Equal(1f, door.model.transform.position.y, 3);
        Assert.Equal(180f, gear.transform.eulerAngles.z, 1);
        Assert.True(field.myColl.enabled);
    }

    [Fact]
    public void Job13_DoorOpensOnlyWithEnoughSecurityCards()
    {
        Door door = null;
        SecurityLevelSign sign = null;
        Level<LevelController>((root, lc) =>
        {
            // One card is given while the level is built, before it wakes, which is one fewer than
            // the door's level 2.
            PlayerCollectables.me.AddCollectable(CollectableType.SecurityCard, 1, false);
            Switch_Pressure button = Pressure(root, 3f);
            door = Door(root, 8f, false, 2);
            door.mySwitches.Add(button);
            GameObject go = Go("Sign", root, 7f, 3f);
            sign = go.AddComponent<SecurityLevelSign>();
            sign.securityLevel = 2;
            sign.text = Go("Level", go).AddComponent<UnityEngine.UI.Text>();
            sign.text2 = Go("Cards", go).AddComponent<UnityEngine.UI.Text>();
            sign.text2.text = "Cards";
            sign.modelLocked = Go("Locked", go);
            sign.modelOpen = Go("Open", go);
        });
        Assert.True(sign.modelLocked.activeSelf);
        Assert.False(sign.modelOpen.activeSelf);
        // While locked, the sign shows the required level "2" in red.
        Assert.Equal(SV.MakeColorText("2", Color.red), sign.text.text);

        Hold("Horizontal", 0.5f);
        Engine.Run(0.6f);
        Assert.False(door.isOpen);
        Assert.Equal(1f, door.model.transform.position.y, 3);
        // Stepping off and back on does not help while the player has too few cards.
        Hold("Horizontal", 0.4f, -1f);
        Assert.False(door.isOpen);

        // A second card brings the count to 1 + 1 = 2, meeting the door's level, so the next press
        // opens it.
        PlayerCollectables.me.AddCollectable(CollectableType.SecurityCard, 1, false);
        Hold("Horizontal", 0.4f);
        Engine.Run(0.6f);
        Assert.True(door.isOpen);
        Assert.Equal(3.5f, door.model.transform.position.y, 3);
    }

    [Fact]
    public void Job13_EnemyKillSwitchTogglesWhenAllItsSpawnersAreDefeated()
    {
        EnemySpawner first = null, second = null;
        Door door = null;
        Level<LevelController>((root, lc) =>
        {
            // The first spawner fires two enemies at once when the player walks in. The second
            // sits at x=30 with a single enemy on a two-point path.
            first = Spawner(root, 3f, EnemyPrefab("Enemy", 1f), SpawnCycle.AllAtOnce, Points(root, 10f, 5f), Points(root, 11f, 5f));
            second = Spawner(root, 30f, EnemyPrefab("Enemy", 1f), SpawnCycle.AllAtOnce, Points(root, 12f, 5f, 14f, 5f));
            second.spawnAutomatically = true;       // spawns as the level initializes, set up as a triggered spawn
            Switch_EnemyKill kill = Go("KillSwitch", root).AddComponent<Switch_EnemyKill>();
            kill.spawners = new List<EnemySpawner> { first, second };
            door = Door(root, 8f, false);
            door.mySwitches.Add(kill);
        });
        Assert.Single(Living(second));
        Hold("Horizontal", 0.5f);
        Assert.Equal(2, Living(first).Count);
        Assert.NotEqual(new Vector3(12f, 5f, 0f), Living(second)[0].transform.position);   // moves along its waypoints
        Living(first)[0].myChar.ChangeHP(-1f);
        Engine.Run(1f);
        Assert.Single(Living(first));
        Living(second)[0].myChar.ChangeHP(-1f);
        Engine.Run(1f);
        Assert.True(second.hasAllEnemiesDefeated);
        // The second spawner is done, but the first still has one enemy left, so the door stays
        // shut until both spawners are defeated.
        Assert.False(door.isOpen);
        Living(first)[0].myChar.ChangeHP(-1f);
        Engine.Run(1f);
        Assert.True(door.isOpen);
    }

    [Fact]
    public void Job13_CompanionCubeIsCaughtByPressureSwitchAndResetByInstadeath()
    {
        Switch_Pressure button = null;
        Box_Companion cube = null;
        Door door = null;
        GameObject other = null;
        Level<LevelController>((root, lc) =>
        {
            button = Pressure(root, 5f);
            button.catchCompanionCube = true;
            door = Door(root, 8f, false);
            door.mySwitches.Add(button);
            // Two cubes are made; the one at x=2.5, in front of the switch, is kept as cube, and
            // the one at x=10 as other.
            foreach (float x in new[] { 2.5f, 10f })
            {
                GameObject go = Go("Cube", root, x, 0.5f);
                Body(go, 1f, 1f);
                Box_Companion c = go.AddComponent<Box_Companion>();
                c.activeBox = Go("Active", go);
                c.passiveBox = Go("Passive", go);
                if (x == 2.5f) cube = c; else other = go;
            }
            // The instadeath block at x=12 is used both for the cube and for the player.
            Box(Go("Instadeath", root, 12f, 0.5f), 1f, 1f, true).AddComponent<Instadeath>();
        });
        Assert.False(cube.isCaught);
        Hold("Horizontal", 0.45f);                  // a push, then the cube stays where it was left
        float pushed = cube.transform.position.x;
        Engine.Run(1f);
        Assert.Equal(pushed, cube.transform.position.x, 3);
        Hold("Horizontal", 1f);                     // the player pushes the cube onto the switch
        Engine.Run(2f);
        Assert.True(cube.isCaught);
        Assert.True(cube.isFrozen);
        Assert.True(button.activeGO.activeSelf);
        Assert.True(door.isOpen);
        // A caught cube is frozen and placed on the switch's x=5.
        Assert.Equal(5f, cube.transform.position.x, 3);

        // The second cube is moved straight onto the instadeath, which sends it back toward its
        // start at x=10.
        other.transform.position = new Vector3(12f, 0.5f, 0f);
        Engine.Run(0.1f);
        Assert.True(other.transform.position.x < 11f, "the instadeath puts the cube back to its start");
        float lives = PlayerResources.me.GetValue(ResourceType.Lives);
        // Putting the player on the same block costs a life within 4 s.
        PlayerMovement.me.transform.position = new Vector3(12f, 1f, 0f);
        Engine.Run(4f);
        Assert.Equal(lives - 1f, PlayerResources.me.GetValue(ResourceType.Lives));
    }

    // KraftfeldType.Linear, upright and turned to the right
    [Fact]
    public void Job13_LinearForceFieldPushesAlongItsUpAxis()
    {
        Level<LevelController>((root, lc) =>
        {
            // The upright 2x8 field centred at (10,4) covers y 0..8 above the crate at x=10.
            Field(root, 10f, 4f, 2f, 8f, 0f);
            Field(root, 18f, 0.5f, 8f, 1f, -90f);
        });
        // Both crates are added after the level has run, directly under World.scene, with dynamic
        // bodies.
        Rigidbody2D lifted = Body(Go("Crate", World.scene, 10f, 0.5f), 1f, 1f);
        Rigidbody2D pushed = Body(Go("Crate", World.scene, 15f, 0.5f), 1f, 1f);
        Engine.Run(1f);
        // Precision 0 only checks that the lifted crate's height rounds to 3 and that the crate
        // does not drift sideways.
        Assert.Equal(3f, lifted.transform.position.y, 0);
        Assert.Equal(10f, lifted.transform.position.x, 3);
        Assert.InRange(pushed.transform.position.x, 17f, 18f);
        Assert.Equal(0.5f, pushed.transform.position.y, 2);
    }

    // UnlockBlock.Initialize maps X1_Tackle to index 6; a shot at the grey box unlocks it after 3 s
    [Fact]
    public void Job13_X1TackleBlockShowsPreview6AndGreyBoxUnlocksIt()
    {
        UnlockBlock block = null;
        GreyBoxUnlocker unlocker = null;
        GameObject root = null;
        Level<LevelController>((r, lc) =>
        {
            root = r;
            block = Go("Block", root, 14f, 1f).AddComponent<UnlockBlock>();
            block.blockType = UnlockBlockType.X1_Tackle;
            block.previews = new List<GameObject>();
            block.unlockedPrefabs = new List<GameObject>();
            // Eight previews and prefabs are made so that index 6 exists.
            for (int i = 0; i < 8; i++)
            {
                block.previews.Add(Go("Preview" + i, block.gameObject));
                block.unlockedPrefabs.Add(Engine.CreatePrefab("Unlocked" + i));
            }
            unlocker = Box(Go("GreyBox", root, 8f, 1.5f), 1f, 1f).AddComponent<GreyBoxUnlocker>();
            unlocker.blockType = UnlockBlockType.X1_Tackle;
            unlocker.activeGO = Go("Active", unlocker.gameObject);
            unlocker.inactiveGO = Go("Inactive", unlocker.gameObject);
            unlocker.sound = Go("Sound", unlocker.gameObject);
        });
        // Only preview 6 is active.
        for (int i = 0; i < 8; i++) Assert.Equal(i == 6, block.previews[i].activeSelf);
        Assert.False(unlocker.activeGO.activeSelf);

        // The shot starts at (5,1.5), level with the grey box at x=8.
        GameObject shot = UnityEngine.Object.Instantiate(ShotPrefab("Shot", "PlayerShot"), new Vector3(5f, 1.5f, 0f), Quaternion.identity);
        shot.GetComponent<Shot>().Initialize(Vector2.right);
        Engine.Run(0.5f);
        Assert.True(unlocker.activeGO.activeSelf);
        // The unlock is not granted at the hit itself; it is granted within the following 3 s.
        Assert.False(UnlockController.me.HasUnlocked(UnlockBlockType.X1_Tackle));
        Engine.Run(3f);
        Assert.True(UnlockController.me.HasUnlocked(UnlockBlockType.X1_Tackle));
        Assert.True(block == null);
        Transform unlocked = Array.Find(root.GetComponentsInChildren<Transform>(), t => t.name.StartsWith("Unlocked"));
        // Instantiate appends "(Clone)" to the name, so this shows that prefab 6 was created, at
        // the block's position.
        Assert.Equal("Unlocked6(Clone)", unlocked.name);
        Assert.Equal(new Vector3(14f, 1f, 0f), unlocked.position);
    }

    [Fact]
    public void Job13_ShrinkerShrinksThePlayerAndGrowingInAShrinkTubeKills()
    {
        Level<LevelController>((root, lc) =>
        {
            // The first shrinker is at x=3. The tube covers x 6..10, and the second shrinker at
            // x=9 lies inside it.
            Box(Go("Shrinker", root, 3f, 1f), 1f, 2f, true).AddComponent<Shrinker>();
            Box(Go("ShrinkTube", root, 8f, 1f), 4f, 2f, true).AddComponent<ShrinkTube>();
            Box(Go("Shrinker", root, 9f, 1f), 1f, 2f, true).AddComponent<Shrinker>();
        });
        // The player is given the X1_Shrinker collectable, and the first shrinker then halves the
        // player's height.
        PlayerCollectables.me.AddCollectable(CollectableType.X1_Shrinker);
        Hold("Horizontal", 0.6f);
        Engine.Run(0.5f);
        Assert.True(PlayerShrinker.me.isShrunk);
        Assert.Equal(0.5f, PlayerMovement.me.transform.localScale.y, 2);
        Assert.False(PlayerCharacter.me.isDead);
        // Walking on reaches the shrinker inside the tube. The test expects the player to be back
        // at full size and dead.
        Hold("Horizontal", 1.2f);
        Assert.False(PlayerShrinker.me.isShrunk);
        Assert.True(PlayerCharacter.me.isDead);
    }

    [Fact]
    public void Job13_CanonInEnemyAreaFiresAtItsCooldownsWhileThePlayerIsInside()
    {
        Level<LevelController>((root, lc) =>
        {
            GameObject go = Go("Canon", root, 8f, 1f);
            Canon canon = go.AddComponent<Canon>();
            canon.shotPrefab = ShotPrefab("CanonShot", "EnemyShot");
            // Cooldowns of 1 s and 3 s. The hit-point checks expect a first hit about 1 s after
            // the player enters and the next about 3 s later.
            canon.shotCDs = new List<float> { 1f, 3f };
            canon.shotSpawnPosition = Go("SpawnPos", go, 7f, 1f);
            // A 90 degree turn maps the spawn point's local up (0,1) to (-1,0), pointing back over
            // the area at x 2..6.
            canon.shotSpawnPosition.transform.rotation = Quaternion.Euler(0f, 0f, 90f);
            EnemyArea area = Box(Go("EnemyArea", root, 4f, 1f), 4f, 2f, true).AddComponent<EnemyArea>();
            area.enemies = new List<Enemy_Base>();
            area.canons = new List<Canon> { canon };
        });
        // The player starts at x=0, outside the area, so 2 s pass without a hit.
        Engine.Run(2f);
        Assert.Equal(5f, PlayerCharacter.me.hp);
        Hold("Horizontal", 0.5f);
        Engine.Run(0.6f);
        Assert.Equal(5f, PlayerCharacter.me.hp);
        Engine.Run(0.6f);
        Assert.Equal(4f, PlayerCharacter.me.hp);
        Engine.Run(2.6f);
        Assert.Equal(4f, PlayerCharacter.me.hp);
        Engine.Run(0.6f);
        Assert.Equal(3f, PlayerCharacter.me.hp);
    }

    // == MAP ==
    [Fact]
    public void Job15_MapFreezesTheGameShowsAreasAndDiscoversThem()
    {
        StartLevel();
        DarkMapArea area = World.scene.GetComponentInChildren<DarkMapArea>();
        Camera map = MapCameraHandler.me.myCamera;
        Assert.False(map.enabled);
        // A brief press of the map input opens the map and freezes the game under the menu reason.
        Hold("ToggleMap", 0.02f);
        Assert.True(TimeFreezer.me.isMenuFrozen);
        Assert.True(map.enabled);
        Assert.False(Camera.main != null && Camera.main.enabled);
        Assert.True(area.model.activeSelf);
        Assert.False(UIStatic.me.defaultInterface.activeSelf);
        // The touches start 120 px apart after having moved apart from 100 px. The test expects
        // the orthographic size to come out at 10.
        Input.touches = new[] { new Touch { position = new Vector2(900f, 540f), deltaPosition = new Vector2(-10f, 0f) }, new Touch { position = new Vector2(1020f, 540f), deltaPosition = new Vector2(10f, 0f) } };
        Engine.Run(0.2f);                           // two touches moving apart zoom in
        Assert.Equal(10f, map.orthographicSize, 3);
        float x = map.transform.position.x;
        // A single touch moving 30 px right moves the map camera 1 unit left.
        Input.touches = new[] { new Touch { position = new Vector2(900f, 540f), deltaPosition = new Vector2(30f, 0f) } };
        Engine.Frame();                             // one moving touch pans
        Assert.Equal(x - 1f, map.transform.position.x, 3);
        Input.touches = new Touch[0];
        Vector3 p = PlayerMovement.me.transform.position;
        Hold("Horizontal", 0.5f);
        // While the map is open, walking input leaves the player in place.
        Assert.Equal(p, PlayerMovement.me.transform.position);

        Hold("ToggleMap", 0.02f);
        Assert.False(TimeFreezer.me.isMenuFrozen);
        Assert.False(map.enabled);
        Assert.True(UIStatic.me.defaultInterface.activeSelf);
        Assert.False(area.model.activeSelf);

        // Walking on discovers the area and records it for Stage_1_1. The area's model then stays
        // hidden when the map is reopened by the Map button.
        Hold("Horizontal", 2.8f);
        Assert.True(PlayerSaveHandler.me.HasUnlockedMapArea(SceneType.Stage_1_1, area.id));
        Assert.True(World.Click("Map"));
        Engine.Frame();
        Assert.True(map.enabled);
        Assert.False(area.model.activeSelf);
        Hold("Escape", 0.02f);
        Assert.False(map.enabled);
        Assert.False(TimeFreezer.me.isMenuFrozen);

        GameObject eye = new GameObject("Eye");     // a perspective camera pans too once zoomed in
        // The object is kept inactive until myCam and the speed are set, so PinchZoom wakes up
        // with them in place.
        eye.SetActive(false);
        PinchZoom pinch = eye.AddComponent<PinchZoom>();
        pinch.myCam = eye.AddComponent<Camera>();
        pinch.myCam.orthographic = false;
        pinch.camMoveSpeed = 1f;
        eye.SetActive(true);
        pinch.ToggleActive(true);
        Input.touches = new[] { new Touch { position = new Vector2(900f, 540f), deltaPosition = new Vector2(-10f, 0f) }, new Touch { position = new Vector2(1020f, 540f), deltaPosition = new Vector2(10f, 0f) } };
        Engine.Frame();
        // From Unity's default field of view of 60, the spread-apart touches take it to 59.5.
        Assert.Equal(59.5f, pinch.myCam.fieldOfView, 3);
        Input.touches = new[] { new Touch { position = new Vector2(900f, 540f), deltaPosition = new Vector2(30f, 0f) } };
        Engine.Frame();
        Assert.Equal(-1f, eye.transform.position.x, 3);
        Input.touches = new Touch[0];
    }

    // == CAMERA AND SCREEN EFFECTS ==
    [Fact]
    public void Job16_LevelIntroZoomsFadesShowsTextAndCameraFollowsMovesAndBlocks()
    {
        World.Start();
        Engine.Run(0.1f);
        SceneController.me.LoadScene(SceneType.Stage_1_1);
        Engine.Run(1f);
        Camera cam = Camera.main;
        UnityEngine.UI.Image fader = ScreenFader.me.GetComponent<UnityEngine.UI.Image>();
        // One second into the load, the camera is at the intro's start zoom and the fader is fully
        // opaque.
        Assert.Equal(CameraMover.me.effectStartZoom, cam.orthographicSize);
        Assert.True(fader.enabled);
        Assert.Equal(1f, fader.color.a);
        // The level title is the text of the first SpawnedUIItem under UI_LifeLost.
        UnityEngine.UI.Text title = UI_LifeLost.me.GetComponentsInChildren<SpawnedUIItem>()[0].myText;
        string name = SceneController.me.GetSceneName(SceneType.Stage_1_1);
        Assert.Equal(name, title.text);
        Assert.True(title.color.a > 0.5f && title.color.a < 1f && title.color.b == title.color.a, "the blue title fades out");
        Engine.Run(7f);
        // Seven seconds later the camera has settled at size 5, the fader is off, and the title is
        // no longer visible.
        Assert.Equal(5f, cam.orthographicSize);
        Assert.False(fader.enabled);
        Assert.DoesNotContain(World.VisibleTexts(), t => t == name);

        Hold("Horizontal", 0.5f);
        Assert.Equal(PlayerMovement.me.transform.position.x, cam.transform.position.x, 3);
        // A blocking 1 s move named "Event" to (20,4). Its z is replaced by -camZOffset.
        CameraMover.me.MoveTo_Duration(new Vector3(20f, 4f, 0f), 1f, true, "Event");
        Engine.Run(1.1f);
        Assert.Equal(new Vector3(20f, 4f, -CameraMover.me.camZOffset), cam.transform.position);
        // MoveTo gives 0 while the named block is in place, and the camera then ignores the player
        // walking.
        Assert.Equal(0f, CameraMover.me.MoveTo(Vector3.zero, 5f));
        Hold("Horizontal", 0.5f);
        Assert.Equal(20f, cam.transform.position.x, 3);
        // Reset lifts the block, and the next frame follows the player again.
        CameraMover.me.Reset();
        Engine.Frame();
        Assert.Equal(PlayerMovement.me.transform.position.x, cam.transform.position.x, 3);

        // The returned value equals the requested 1 s, and the alpha is about 0.5 at the halfway
        // point.
        float duration = ScreenFader.me.StartFading(true, 1f);
        Engine.Run(0.5f);
        Assert.Equal(0.5f, fader.color.a, 1);
        Engine.Run(0.6f);
        Assert.Equal(1f, fader.color.a);
        Assert.Equal(1f, duration);

        CameraMover.me.StartZooming(5f, 8f, 0f);    // a zoom of no duration is set at once
        Assert.Equal(8f, cam.orthographicSize);
        CameraMover.me.MoveTo_Duration(new Vector3(20f, 4f, 0f), 1f, false, "Event");
        Engine.Run(1.1f);                           // the move's block ends with it, so an unnamed move goes
        CameraMover.me.MoveTo_Duration(new Vector3(20f, 4f, 0f), 0f, true);
        Assert.Equal(20f, cam.transform.position.x);
        CameraMover.me.MoveToPlayer(0.5f);          // a slow follow back to the player gives way to a new move
        Engine.Frame();
        // Speed 50 over 1 s reaches x=30 from x=20.
        CameraMover.me.MoveTo(new Vector3(30f, 4f, 0f), 50f, true);
        Engine.Run(1f);
        Assert.Equal(30f, cam.transform.position.x, 3);

        CameraEffects.me.ToggleGameOverEffect(true);
        Engine.Run(0.5f);
        CameraEffects.me.ToggleGameOverEffect(false);   // hidden before its red flash and second fade: they stay off
        Engine.Run(3f);
        Assert.False(CameraEffects.me.flashRed.activeSelf);
        Assert.False(CameraEffects.me.GameOverScreen.activeSelf);
        Assert.Equal(0f, fader.color.a);
    }

    [Fact]
    public void Job16_UIEffectSwitchesThroughEverySpriteAndTextureMoverScrollsItsOwnAxis()
    {
        Func<bool, List<GameObject>> blink = once =>
        {
            // These objects have no parent, so they live outside any level scene.
            UIEffect effect = Go("Blink", null).AddComponent<UIEffect>();
            effect.switchSprites = new List<UnityEngine.UI.Image>();
            for (int i = 0; i < 3; i++) effect.switchSprites.Add(Go("Sprite" + i, effect.gameObject).AddComponent<UnityEngine.UI.Image>());
            effect.switchSpritesOnce = once;
            // With a switch time of 0, the sprite can change every frame, so 40 frames are enough
            // to see each one.
            effect.switchSpriteTime = 0f;
            effect.doSwitchSprites = true;
            return effect.switchSprites.ConvertAll(i => i.gameObject);
        };
        Func<bool, Material> mover = vertical =>
        {
            GameObject go = Go("Mover", null);
            Material material = go.AddComponent<Renderer>().material;
            material.SetTextureOffset("_MainTex", new Vector2(0.25f, 0.75f));
            TextureMover m = go.AddComponent<TextureMover>();
            m.isVertical = vertical;
            m.speedHoriz = 0.5f;
            m.speedVert = 0.2f;
            return material;
        };
        List<GameObject> looping = blink(false), once = blink(true);
        Material horizontal = mover(false), upright = mover(true);
        HashSet<int> shown = new HashSet<int>();
        // The for-iterator advances a frame after each record, so the first record is taken before
        // any frame has run.
        for (int f = 0; f < 40; f++, Engine.Frame()) shown.Add(looping.FindIndex(g => g.activeSelf));
        Assert.Equal(new HashSet<int> { 0, 1, 2 }, shown);
        Assert.Equal(new[] { false, false, true }, once.ConvertAll(g => g.activeSelf));    // once: stops on the last sprite
        // Each offset grows from its start by Time.time times its own speed, on its own axis only;
        // the other axis stays at its starting value.
        Assert.Equal(new Vector2(0.25f + Time.time * 0.5f, 0.75f), horizontal.mainTextureOffset);
        Assert.Equal(new Vector2(0.25f, 0.75f + Time.time * 0.2f), upright.mainTextureOffset);

        UIEffect fill = Go("Fill", null).AddComponent<UIEffect>();
        fill.myImage = fill.gameObject.AddComponent<UnityEngine.UI.Image>();
        fill.FadeColor(Color.white, Color.black);   // from the given colour
        Engine.Run(1f);
        // One second in, the red channel is at 0.5, halfway from white toward black.
        Assert.Equal(0.5f, fill.myImage.color.r, 1);
        fill.FillImage(2f);                         // the fill counts from its own start
        Engine.Run(1f);
        Assert.Equal(0.5f, fill.myImage.fillAmount, 1);
    }

    // == BUILDINGS ==
    [Fact]
    public void Job20_EnteringABuildingOpensItsPanel()
    {
        Level<LevelController>((root, lc) =>
        {
            Goldmine mine = Box(Go("Goldmine", root, 3f, 1f), 1f, 2f, true).AddComponent<Goldmine>();
            // Entering the goldmine's trigger at x=3 opens the building panel.
            mine.sound_Enter = AudioClip.Create("Enter", 0.5f);
        });
        Assert.False(UI_Building.me.panel.activeSelf);
        Hold("Horizontal", 0.5f);
        Assert.True(UI_Building.me.panel.activeSelf);
        Vector3 p = PlayerMovement.me.transform.position;
        Hold("Horizontal", 0.5f);
        // While the panel is open, the player does not move.
        Assert.Equal(p.x, PlayerMovement.me.transform.position.x, 3);
        // The click on BuildingClose closes the panel, and walking then carries the player more
        // than 1 unit further.
        Assert.True(World.Click("BuildingClose"));
        Assert.False(UI_Building.me.panel.activeSelf);
        Hold("Horizontal", 0.5f);
        Assert.True(PlayerMovement.me.transform.position.x > p.x + 1f);
    }
}
