// Player movement and platforms, time freeze and path flight, shooting,
// health and lives, collectables, input. Extra scene objects are built with the engine stand-in.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Plays a level with simulated input to check running, jumping, platforms, time freeze and path
/// flight, shooting, damage and lives, pickups and the input layer. StartLevel loads Stage_1_1 and
/// runs its intro, and the extras callback adds objects while the scene is being built, so they
/// exist from the first frame. Helpers build an inactive object with a collider, attach a game
/// component, fill its fields and then activate it. Input goes through Rewired player 0: Hold keeps
/// an action down for a time, Press taps it for one frame, and Point aims by turning a world
/// position into screen fractions on the Fire axes.
/// </summary>
public class PlayerTests : GameTest
{
    static Transform player { get { return PlayerMovement.me.transform; } }

    // An inactive scene object with a box collider; the caller adds components and activates it.
    static GameObject Box(string name, float x, float y, float w = 1f, float h = 1f, bool trigger = false, string layer = "Default")
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        go.transform.SetParent(World.scene.transform);
        go.transform.position = new Vector3(x, y, 0f);
        // Callers pass Floor, Enemy or AntiTimeFreeze to give the box the role its test needs.
        go.layer = LayerMask.NameToLayer(layer);
        BoxCollider2D box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(w, h);
        box.isTrigger = trigger;
        return go;
    }

    static EnemyCharacter Enemy(float x, float y, float crashDamage = 0f)
    {
        GameObject go = Box("Enemy", x, y, 1f, 1f, false, "Enemy");
        EnemyCharacter enemy = go.AddComponent<EnemyCharacter>();
        enemy.hp = 3f;
        // The player loses crashDamage on touching the enemy. The default of 0 leaves the player's
        // HP untouched, as the path-flight test shows.
        enemy.crashDamage = crashDamage;
        go.SetActive(true);
        return enemy;
    }

    /// <summary>
    /// The shot flies without gravity. hp is the damage it can absorb from other shots before it is
    /// gone, as the head-on test shows with 5.
    /// </summary>
    static Shot EnemyShot(float x, float y, Vector2 direction, float damage, float speed = 20f, float hp = 0.5f)
    {
        GameObject go = new GameObject("EnemyShot");
        go.SetActive(false);
        go.tag = "EnemyShot";
        go.transform.position = new Vector3(x, y, 0f);
        go.AddComponent<Rigidbody2D>().gravityScale = 0f;
        go.AddComponent<CircleCollider2D>().radius = 0.1f;
        Shot shot = go.AddComponent<Shot>();
        shot.models = new List<GameObject>();
        shot.damage = damage;
        shot.hp = hp;
        go.SetActive(true);
        // Direction and speed are given only after activation.
        shot.Initialize(direction, speed);
        return shot;
    }

    // A collectable put where the player stands: touched in the next physics step
    static void Pickup(CollectableType type)
    {
        GameObject go = Box("Pickup_" + type, player.position.x, player.position.y, 1f, 1f, true);
        Collectable c = go.AddComponent<Collectable>();
        c.collectableType = type;
        c.models = new List<GameObject>();
        go.SetActive(true);
        // One frame runs the touch, so the pickup's effects can be checked straight after.
        Engine.Frame();
    }

    static void Point(Vector3 world)
    {
        // Fire_X and Fire_Y hold the aim as fractions of the screen, so the world point goes
        // through the main camera first.
        Vector3 s = Camera.main.WorldToScreenPoint(world);
        input.SetAxis("Fire_X", s.x / Screen.width);
        input.SetAxis("Fire_Y", s.y / Screen.height);
    }

    static void Press(string action)
    {
        // Down for one frame and up for the next, so the game sees a single new press and also
        // runs the frame in which the button is released.
        input.SetButton(action, true);
        Engine.Frame();
        input.SetButton(action, false);
        Engine.Frame();
    }

    /// <summary>
    /// Only active shots count; pooled shots waiting for reuse are inactive and left out.
    /// </summary>
    static List<Shot> ActiveShots() { return new List<Shot>(World.scene.GetComponentsInChildren<Shot>()); }
    static float Value(ResourceType type) { return PlayerResources.me.GetValue(type); }

    // == movement ==
    [Fact]
    public void Job06_PlayerRunsJumpsAndLands()
    {
        StartLevel();
        // The player starts on the floor at the spawn, about y = 1.
        Assert.True(PlayerMovement.me.isGrounded);
        Hold("Horizontal", 0.4f);
        // 0.4 s of full right input covers 1.5 to 2.5 units.
        Assert.InRange(player.position.x, 1.5f, 2.5f);
        Assert.True(PlayerMovement.me.facingRight);
        Hold("Horizontal", 0.1f, -1f);
        Assert.False(PlayerMovement.me.facingRight);
        // A short tap to the left turns the player, which shows as a negative x scale.
        Assert.True(player.localScale.x < 0f);

        Press("Jump");
        // Jump gives an upward speed above 9.
        Assert.True(PlayerMovement.me.rig.velocity.y > 9f);
        Hold("Horizontal", 0.4f);                 // air control turns the player and pushes him right
        Assert.True(player.position.y > 3f);
        Assert.False(PlayerMovement.me.isGrounded);
        Assert.True(PlayerMovement.me.facingRight);
        Assert.True(PlayerMovement.me.rig.velocity.x > 1f);
        Engine.Run(2.5f);
        Assert.True(PlayerMovement.me.isGrounded);
        // The player lands back on the floor near y = 1 within 2.5 s.
        Assert.InRange(player.position.y, 0.9f, 1.1f);
    }

    [Fact]
    public void Job06_JumpCooldownAndCoyoteTime()
    {
        StartLevel();
        Press("Jump");
        Engine.Run(0.06f);                          // still within coyote time, but the jump cools down
        Press("Jump");
        // The second press gave no new impulse, so the upward speed has dropped below 9.
        Assert.True(PlayerMovement.me.rig.velocity.y < 9f);
        Engine.Run(2.5f);

        input.SetAxis("Horizontal", -1f);           // walks off the floor's left edge (x = -5)
        while (player.position.x > -5.6f) Engine.Frame();
        input.SetAxis("Horizontal", 0f);
        Engine.Run(0.06f);
        // Below y = 1, the player has started to fall.
        Assert.True(player.position.y < 1f);
        Press("Jump");                              // just off the edge: coyote time still allows the jump
        Assert.True(PlayerMovement.me.rig.velocity.y > 9f);

        // The player is placed in mid-air beyond the floor and left to fall.
        PlayerMovement.me.SetToPosition(new Vector3(-10f, 5f, 0f));
        Engine.Run(0.3f);                           // falling longer than coyote time: no jump
        Press("Jump");
        Assert.True(PlayerMovement.me.rig.velocity.y < 0f);
    }

    [Fact]
    public void Job06_MovingPlatformCarriesPlayerAndResets()
    {
        MovingPlatform platform = null;
        StartLevel(extras: () =>
        {
            // A solid 3 by 0.5 box on the Floor layer, plus a 3 by 1 trigger raised 0.5 above its
            // centre.
            GameObject go = Box("Platform", -1f, 3f, 3f, 0.5f, false, "Floor");
            BoxCollider2D top = go.AddComponent<BoxCollider2D>();
            top.size = new Vector2(3f, 1f);
            top.offset = new Vector2(0f, 0.5f);
            top.isTrigger = true;
            platform = go.AddComponent<MovingPlatform>();
            platform.wayPoints = new List<GameObject> { Box("Wp0", -1f, 3f), Box("Wp1", 3f, 3f) };
            platform.platformType = PlatformType.Once;
            // The platform moves from x = -1 to x = 3. Once makes it go one way, and
            // startOnPlayerLanding holds it until the player lands.
            platform.startOnPlayerLanding = true;
            platform.antriebGOs = new List<GameObject>();
            platform.potatoAntriebGOs = new List<GameObject>();
            platform.linePrefabs = new List<GameObject>();
            go.SetActive(true);
            // A resetter trigger, 2 by 3, above the end of the platform at x = 3 and linked to it.
            GameObject resetter = Box("Resetter", 3f, 4.5f, 2f, 3f, true);
            resetter.AddComponent<PlatformResetter>().platform = platform;
            resetter.SetActive(true);
        });
        Assert.Equal(-1f, platform.transform.position.x);
        // Dropped from 1.5 above the platform's start.
        PlayerMovement.me.SetToPosition(new Vector3(-1f, 4.5f, 0f));
        Engine.Run(3f);                             // lands, the platform starts and carries the player to x = 3
        // While carried, the player is parented to the platform.
        Assert.Equal(platform.transform, player.parent);
        Assert.InRange(platform.transform.position.x, 2.99f, 3.01f);
        Assert.InRange(player.position.x, 2.8f, 3.2f);
        Assert.InRange(player.position.y, 4.1f, 4.4f);

        Press("Jump");                              // leaving the platform and the resetter resets the platform
        Engine.Run(0.8f);
        Assert.Null(player.parent);
        // After the jump the player is unparented, and the platform is already back at x = -1.
        Assert.Equal(-1f, platform.transform.position.x);
        Engine.Run(2f);
        Assert.Equal(-1f, platform.transform.position.x);
        Assert.InRange(player.position.x, 2.8f, 3.2f);
        // The platform stays there, and the player lands on the floor below near (3, 1).
        Assert.InRange(player.position.y, 0.9f, 1.1f);
    }

    // == time freeze and path flight ==
    [Fact]
    public void Job07_FreezeTimeDrawPathAndFlyHittingEnemies()
    {
        EnemyCharacter enemy = null;
        // The enemy at (-2, 2) lies on the path drawn below.
        StartLevel(extras: () => enemy = Enemy(-2f, 2f));
        // The TimeFreezer collectable enables freezing.
        PlayerCollectables.me.AddCollectable(CollectableType.TimeFreezer, 1, false);
        Assert.True(World.Click("FreezeTime"));
        Engine.Run(1f);
        Assert.True(TimeFreezer.me.isFrozen);
        Assert.Equal(0f, Time.timeScale);
        // One second frozen drains about 10 of the 100 energy, the same rate that takes 5 s to
        // reach about 50 in the next test.
        Assert.InRange(Value(ResourceType.TimeFreeze), 85f, 95f);

        Vector3 start = player.position, target = start + new Vector3(-4f, 2f, 0f);
        Point(target);
        Hold("Fire", 0.1f);                         // the path costs energy by its length (max 10)
        // The path to a point (-4, 2) away is about 4.47 long, so it costs about 44.7 at 10 energy
        // per unit of length.
        Assert.InRange(Value(ResourceType.TimeFreeze), 85f - 44.7f, 95f - 44.7f);
        // Drawing the path does not move the player.
        Assert.Equal(start, player.position);

        Assert.True(World.Click("FreezeTime"));     // unfreezing flies the path
        Engine.Frame();
        Assert.True(PlayerMovement.me.makeLineMovement);
        Engine.Run(0.5f);
        Assert.False(PlayerMovement.me.makeLineMovement);
        Assert.False(PlayerMovement.me.isFrozen);
        // Flight starts on the next frame and ends within 0.5 s, with time running at normal speed
        // again.
        Assert.Equal(1f, Time.timeScale);
        Assert.True(player.position.x < target.x + 0.3f);
        // The enemy on the path was destroyed, and the player keeps all 5 HP.
        Assert.True(enemy == null);
        Assert.Equal(5f, PlayerCharacter.me.hp);
    }

    [Fact]
    public void Job07_EnergyDrainsEndsFreezeAndRegeneratesAfterCooldown()
    {
        StartLevel();
        PlayerCollectables.me.AddCollectable(CollectableType.TimeFreezer, 1, false);
        World.Click("FreezeTime");
        Engine.Run(5f);
        // After 5 s frozen, energy is down from 100 to about 50.
        Assert.InRange(Value(ResourceType.TimeFreeze), 48f, 52f);
        Engine.Run(5.2f);                           // empty after 10 s: the freeze ends
        Assert.False(TimeFreezer.me.isFrozen);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(0f, Value(ResourceType.TimeFreeze));
        Engine.Run(0.6f);                           // regeneration waits 1 s
        Assert.Equal(0f, Value(ResourceType.TimeFreeze));
        Engine.Run(1f);
        // In the following second it regains 10 to 20, and after 5 s more it is full at 100.
        Assert.InRange(Value(ResourceType.TimeFreeze), 10f, 20f);
        Engine.Run(5f);
        Assert.Equal(100f, Value(ResourceType.TimeFreeze));
    }

    [Fact]
    public void Job07_FreezeReasonsStack()
    {
        StartLevel();
        PlayerCollectables.me.AddCollectable(CollectableType.TimeFreezer, 1, false);
        World.Click("FreezeTime");
        Engine.Frame();
        UI_Messages.me.SetMessage("Title", "Text");  // a menu freeze on top of the time freeze
        Assert.True(TimeFreezer.me.isMenuFrozen);
        World.Click("Okay");
        Assert.False(TimeFreezer.me.isMenuFrozen);
        // Closing the message removes only the menu freeze, and the time freeze keeps timeScale at
        // 0.
        Assert.True(TimeFreezer.me.isFrozen);
        Assert.Equal(0f, Time.timeScale);
        World.Click("FreezeTime");
        Engine.Frame();
        // Ending the time freeze brings timeScale back to 1.
        Assert.Equal(1f, Time.timeScale);

        UI_Messages.me.SetMessage("Title", "Text");  // no time freeze while menu-frozen
        World.Click("FreezeTime");
        Engine.Frame();
        // FreezeTime is refused while the message is open.
        Assert.False(TimeFreezer.me.isFrozen);
        World.Click("Okay");
        Assert.Equal(1f, Time.timeScale);

        Press("Escape");                            // movement: the menu's freeze and a cutscene's
        PlayerMovement.me.AddFreeze(MovementFreeze.Cutscene);
        World.Click("Close");
        // Closing the menu drops its freeze, but the cutscene freeze still holds the player.
        Assert.True(PlayerMovement.me.isFrozen);
        float x = player.position.x;
        Hold("Horizontal", 0.3f);
        Assert.Equal(x, player.position.x);
        PlayerMovement.me.RemoveFreeze(MovementFreeze.Cutscene);
        Hold("Horizontal", 0.3f);
        // With the last freeze gone, 0.3 s of input move the player more than a unit.
        Assert.True(player.position.x > x + 1f);
    }

    [Fact]
    public void Job07_AntiTimeFreezeFieldBlocksThePath()
    {
        AntiTimeFreezeField field = null;
        StartLevel(extras: () =>
        {
            GameObject go = new GameObject("AntiTimeFreezeField");
            go.SetActive(false);
            go.transform.SetParent(World.scene.transform);
            field = go.AddComponent<AntiTimeFreezeField>();
            field.mySwitches = new List<Switch>();
            // The field's model is a solid 1 by 3 box at (-2, 4) on the AntiTimeFreeze layer,
            // parented to the field.
            field.activeModel = Box("Active", -2f, 4f, 1f, 3f, false, "AntiTimeFreeze");
            field.activeModel.transform.SetParent(go.transform);
            go.SetActive(true);
        });
        PlayerCollectables.me.AddCollectable(CollectableType.TimeFreezer, 1, false);
        Vector3 start = player.position;
        // The same freeze, path and flight run twice: first with the field on, then with it
        // switched off.
        for (int i = 0; i < 2; i++)
        {
            World.Click("FreezeTime");
            Engine.Frame();
            // The target lies (-4, 4) from the start. The straight line crosses x = -2 about two
            // units above the player's height, inside the field's box.
            Point(start + new Vector3(-4f, 4f, 0f));
            Hold("Fire", 0.1f);
            World.Click("FreezeTime");
            Engine.Run(0.5f);
            if (i == 0)
            {
                Assert.Equal(start, player.position);   // the path through the active field is refused
                field.SwitchActive();
                // SwitchActive turns the field off and hides its model.
                Assert.False(field.activeModel.activeSelf);
            }
        }
        // The second flight gets through and ends more than 3.5 units to the left.
        Assert.True(player.position.x < start.x - 3.5f);
    }

    [Fact]
    public void Job07_X1TacklesOnlyTargetsWithinRadius()
    {
        TimeFreeze_JumpTarget near = null, far = null;
        // Seen from the spawn near (0, 1), near at (4, 3) is about 4.47 away, inside a radius of
        // 7. far at (-7.5, 1) is 7.5 away, outside it.
        StartLevel(extras: () => { near = Target(4f, 3f); far = Target(-7.5f, 1f); });
        PlayerCharacter.me.isBotdy = true;
        PlayerResources.me.SetCharacterValues();
        Pickup(CollectableType.X1_TimeFreezer);
        // With isBotdy set and the values reloaded, the X1_TimeFreezer pickup gives a tackle
        // radius of 7.
        Assert.Equal(7f, PlayerMovement.me.tackleRadius);

        World.Click("FreezeTime");
        Engine.Frame();
        Assert.True(TimeFreezer.me.isFrozen);
        Assert.True(near.canBeTackled);
        Assert.False(far.canBeTackled);
        Assert.Equal(PathStatus.OutOfRadius, far.pathStatus);
        Point(far.transform.position);
        Press("Fire");
        // Aiming at the target outside the radius adds nothing to the path.
        Assert.False(far.isInPath);
        Point(near.transform.position);
        Press("Fire");
        Assert.True(near.isInPath);
        // Adding the near target uses up all of the X1 energy.
        Assert.Equal(0f, Value(ResourceType.X1_TimeFreeze));

        World.Click("FreezeTime");
        Engine.Run(0.4f);
        Assert.InRange(player.position.x, 3.7f, 4.3f);
        // Unfreezing flies the player to the target at x = 4, and the freeze ends with the flight.
        Assert.False(TimeFreezer.me.isFrozen);
    }

    /// <summary>
    /// A trigger box whose myColl is its own collider and which has five empty child models.
    /// </summary>
    static TimeFreeze_JumpTarget Target(float x, float y)
    {
        GameObject go = Box("JumpTarget", x, y, 1f, 1f, true);
        TimeFreeze_JumpTarget target = go.AddComponent<TimeFreeze_JumpTarget>();
        target.myColl = go.GetComponent<Collider2D>();
        target.models = new List<GameObject>();
        for (int i = 0; i < 5; i++)
        {
            GameObject model = new GameObject("Model" + i);
            model.transform.SetParent(go.transform, false);
            target.models.Add(model);
        }
        go.SetActive(true);
        return target;
    }

    // == shooting ==
    [Fact]
    public void Job08_FireShootsPooledShotThatHitsEnemyAndReturns()
    {
        EnemyCharacter enemy = null;
        StartLevel(extras: () => enemy = Enemy(4f, 1f));
        PlayerCollectables.me.AddCollectable(CollectableType.LaserPistol, 1, false);
        Point(enemy.transform.position);
        Press("Fire");
        Shot shot = Assert.Single(ActiveShots());
        Assert.IsNotType<Shot_Bounce>(shot);
        // One plain shot, not the bouncing kind, leaving at more than 19 units per second toward
        // the enemy at x = 4.
        Assert.True(shot.GetComponent<Rigidbody2D>().velocity.x > 19f);
        Engine.Run(0.3f);
        // One hit takes the enemy from 3 HP to 2.
        Assert.Equal(2f, enemy.hp);
        Assert.True(shot != null);                  // back in the pool, not destroyed
        Assert.False(shot.gameObject.activeSelf);
        Assert.Empty(ActiveShots());

        Press("Fire");
        // The next shot reuses the same pooled Shot.
        Assert.Same(shot, Assert.Single(ActiveShots()));
        Engine.Run(0.3f);
        Assert.Equal(1f, enemy.hp);
    }

    [Fact]
    public void Job08_UpgradedShotBouncesOffWallsAndExplodesOnCharacters()
    {
        EnemyCharacter enemy = null;
        // An enemy up and to the left at (-3, 5), and a 1 by 4 wall on the Floor layer at x = 4.
        StartLevel(extras: () => { enemy = Enemy(-3f, 5f); Box("Wall", 4f, 2f, 1f, 4f, false, "Floor").SetActive(true); });
        PlayerCollectables.me.AddCollectable(CollectableType.LaserPistol, 1, false);
        // With ShotUpgrade, fired shots are Shot_Bounce.
        PlayerCollectables.me.AddCollectable(CollectableType.ShotUpgrade, 1, false);
        Point(new Vector3(5f, 3f, 0f));
        Press("Fire");
        Shot bouncing = Assert.Single(ActiveShots());
        Assert.IsType<Shot_Bounce>(bouncing);
        Vector2 fired = bouncing.GetComponent<Rigidbody2D>().velocity;
        Engine.Run(0.2f);                           // off the wall, up and back over the player
        // Bouncing off the upright wall flips only the x velocity.
        Assert.Equal(new Vector2(-fired.x, fired.y), bouncing.GetComponent<Rigidbody2D>().velocity);
        Assert.True(bouncing.gameObject.activeSelf);
        Engine.Run(0.3f);                           // into the enemy behind: explodes
        Assert.Equal(2f, enemy.hp);
        Assert.False(bouncing.gameObject.activeSelf);
        // Passing back over the player did not hurt them.
        Assert.Equal(5f, PlayerCharacter.me.hp);
    }

    [Fact]
    public void Job08_ShotsHitShotsAndShotKillerClearsEnemyShots()
    {
        StartLevel();
        PlayerCollectables.me.AddCollectable(CollectableType.LaserPistol, 1, false);
        // An enemy shot from x = 8 that flies left at 4 units per second, with 5 HP and damage 1.
        Shot incoming = EnemyShot(8f, 1f, Vector2.left, 1f, 4f, 5f);
        Point(new Vector3(8f, 1f, 0f));
        Press("Fire");
        // The player's shot is the one that is not incoming.
        Shot mine = Assert.Single(ActiveShots().FindAll(s => s != incoming));
        Engine.Run(0.3f);                           // head-on, both moving
        Assert.False(mine.gameObject.activeSelf);   // its HP used up by the other shot's damage
        Assert.True(incoming != null);              // 1 of 5 HP lost

        Shot other = EnemyShot(-3f, 5f, Vector2.up, 1f);
        ShotKiller.me.KillAllEnemyShots();
        Engine.Frame();
        // Both enemy shots were destroyed rather than pooled, so after the frame they compare
        // equal to null.
        Assert.True(incoming == null && other == null);
    }

    // == health, death and lives ==
    [Fact]
    public void Job09_DamageDeathLifeLostAndRespawn()
    {
        EnemyCharacter enemy = null;
        // An enemy at x = 2 with crash damage 1.
        StartLevel(extras: () => enemy = Enemy(2f, 1f, 1f));
        UI_Resource bar = System.Array.Find(World.canvas.GetComponentsInChildren<UI_Resource>(), r => r.resourceType == ResourceType.HP);
        Assert.Equal("5", bar.valueText.text);
        Hold("Horizontal", 0.3f);                   // runs into the enemy: crash damage
        // The enemy is removed straight after the crash.
        Object.Destroy(enemy.gameObject);
        Engine.Frame();
        Assert.Equal(4f, PlayerCharacter.me.hp);
        Assert.Equal(4f, Value(ResourceType.HP));
        Assert.Equal("4", bar.valueText.text);
        // The fill is HP over max HP: 4 / 5 = 0.8.
        Assert.Equal(0.8f, bar.fillImage.fillAmount, 3);
        Assert.False(PlayerEffects.me.lowDamageEffects[0].activeSelf);

        EnemyShot(player.position.x + 3f, 1f, Vector2.left, 2f);
        Engine.Run(0.3f);
        Assert.Equal(2f, PlayerCharacter.me.hp);
        Assert.Equal("2", bar.valueText.text);
        Assert.True(PlayerEffects.me.lowDamageEffects[0].activeSelf);
        // A shot of damage 2 takes HP from 4 to 2, which turns on the low-damage effect but not
        // the high-damage one.
        Assert.False(PlayerEffects.me.highDamageEffects[0].activeSelf);

        Vector3 respawn = LevelController.me.GetRespawnPosition();
        PlayerCharacter.me.ChangeHP(-2f);
        Assert.True(PlayerCharacter.me.isDead);
        // The last 2 HP kill the player and freeze movement.
        Assert.True(PlayerMovement.me.isFrozen);
        Engine.Run(4f);                             // the lost-life image shows, fading out
        Assert.Contains(UI_LifeLost.me.GetComponentsInChildren<UIEffect>(), e => e.myImage != null && e.myImage.color.a > 0.3f);
        Engine.Run(2f);
        // Lives drop from 3 to 2, HP refills to 5 and the low-damage effect clears.
        Assert.Equal(2f, Value(ResourceType.Lives));
        Assert.False(PlayerCharacter.me.isDead);
        Assert.Equal(5f, PlayerCharacter.me.hp);
        Assert.Equal("5", bar.valueText.text);
        Assert.False(PlayerEffects.me.lowDamageEffects[0].activeSelf);
        Assert.False(PlayerMovement.me.isFrozen);
        Assert.InRange(player.position.x, respawn.x - 0.1f, respawn.x + 0.1f);

        GameObject part = Box("BodyPart", player.position.x + 0.95f, 1f, 1f, 1f, false, "Enemy");
        part.AddComponent<ColliderHelper>().myChar = Enemy(-20f, 5f, 1f);
        part.SetActive(true);
        Engine.Run(0.4f);                           // an enemy's body part hurts once per 0.5 s, as its body does
        // The ColliderHelper passes its contact on to its enemy, which has crash damage 1.
        // Touching the part for 0.4 s costs exactly one HP.
        Assert.Equal(4f, PlayerCharacter.me.hp);
    }

    [Fact]
    public void Job09_GameOverShowsContinueButtonsUnlessPaid()
    {
        StartLevel();
        PlayerResources.me.SetValue(ResourceType.Lives, 0f);
        PlayerCharacter.me.Kill();
        Engine.Run(7.5f);
        // With no lives left, a death ends the game: lives go to -1, the music stops and the
        // Continue? buttons show.
        Assert.Equal(-1f, Value(ResourceType.Lives));
        Assert.Equal(0f, MusicFader.me.allSources[(int)MusicType.Level].volume);
        Assert.True(UIStatic.me.gameOverButtons.activeInHierarchy);
        Assert.Contains("Continue?", World.VisibleTexts());
        Assert.True(World.Click("RestoreLives"));
        Engine.Run(12f);                            // lives restored, the level reloaded
        // RestoreLives sets lives back to 3 and reloads the level, which is running again after 12
        // s.
        Assert.Equal(3f, Value(ResourceType.Lives));
        Assert.False(UIStatic.me.gameOverButtons.activeInHierarchy);
        Assert.True(LevelController.me.levelIsStarted);
        Assert.False(PlayerMovement.me.isFrozen);

        SV.isPaidVersion = true;
        PlayerResources.me.SetValue(ResourceType.Lives, 0f);
        PlayerCharacter.me.Kill();
        Engine.Run(7.5f);
        Assert.False(UIStatic.me.gameOverButtons.activeInHierarchy);
        Engine.Run(2f);
        // With SV.isPaidVersion set, the buttons stay hidden and lives return to 3 without a
        // click.
        Assert.Equal(3f, Value(ResourceType.Lives));
        SV.isPaidVersion = false;
    }

    // == collectables ==
    [Fact]
    public void Job10_CollectableTouchedByPlayerIsCollected()
    {
        StartLevel();
        Assert.Equal(3f, Value(ResourceType.Lives));
        Hold("Horizontal", 1.2f);                   // the level's bonus life at x = 6
        Assert.Equal(1, PlayerCollectables.me.GetNCollectables(CollectableType.BonusLife));
        Assert.Equal(4f, Value(ResourceType.Lives));
        Assert.Equal(1, LevelController.me.nCollectablesCollected);
        // The pickup is recorded in the save as BonusLife_1.
        Assert.True(PlayerSaveHandler.me.Has(SaveType.BonusLife_1));
        Assert.Empty(World.scene.GetComponentsInChildren<Collectable>());
        // The collectables counter reads 1 of 1.
        Assert.Contains("1 / 1", UIStatic.me.collectablesText.text);
    }

    [Fact]
    public void Job10_FirstTimeMessageClosedWithOkayAndUpgrades()
    {
        StartLevel();
        Pickup(CollectableType.LaserPistol);
        Assert.True(UI_Messages.me.messageBox.activeInHierarchy);
        Assert.Contains("Laser gun", World.VisibleTexts());
        // A first-time pickup opens its message and stops time.
        Assert.Equal(0f, Time.timeScale);
        Assert.True(World.Click("Okay"));
        Assert.False(UI_Messages.me.messageBox.activeInHierarchy);
        Assert.Equal(1f, Time.timeScale);
        Point(player.position + Vector3.right * 3f);
        Press("Fire");                              // the pistol is unlocked
        // After the message closes, Fire works, so the pistol is usable.
        Assert.Single(ActiveShots());

        Pickup(CollectableType.TimeFreezer);        // two pages
        Assert.Contains("Time Freeze", World.VisibleTexts());
        World.Click("Okay");
        // Okay turns to the second page instead of closing.
        Assert.StartsWith("Keep an eye", UI_Messages.me.messageText.text);
        World.Click("Okay");
        Assert.False(UI_Messages.me.messageBox.activeInHierarchy);
        Assert.True(PlayerMovement.me.canFreezeTime);
        // After the last page, freezing is enabled and its button is shown.
        Assert.True(UIStatic.me.freezeTimeButton.activeInHierarchy);

        Pickup(CollectableType.HPUp);
        World.Click("Okay");
        Assert.Equal(5.5f, PlayerResources.me.GetMaxValue(ResourceType.HP));
        // HPUp raises max HP from 5 to 5.5, and the player's HP is filled to match.
        Assert.Equal(5.5f, PlayerCharacter.me.hp);     // the player's own limit raised and filled
        Pickup(CollectableType.TimeFreezer_EnergyUp);
        World.Click("Okay");
        // The energy maximum rises from 100 to 105.
        Assert.Equal(105f, PlayerResources.me.GetMaxValue(ResourceType.TimeFreeze));
        Pickup(CollectableType.SecurityCard);
        Assert.Contains("Security Cards", UIStatic.me.collectablesNameText.text);
        // The security card appears in the collectables display as its name and a count of 1.
        Assert.EndsWith("1", UIStatic.me.collectablesText.text);
        Pickup(CollectableType.X1_Shrinker);
        Assert.True(PlayerShrinker.me.canShrink);
        // X1_Shrinker enables shrinking, and no message box is left open.
        Assert.False(UI_Messages.me.messageBox.activeInHierarchy);
    }

    // == input ==
    [Fact]
    public void Job18_InputControlReportsPressThroughInputHelper()
    {
        World.Start();
        Engine.Run(0.1f);
        input.SetButton("Jump", true);
        input.SetAxis("Horizontal", -0.5f);
        Engine.Frame();
        // After a frame, the held Jump reads as pressed.
        Assert.True(InputControl.me.IsPressed(ButtonName.Jump));
        Assert.True(InputControl.me.GetBool(ButtonName.Jump, true));  // read with reset
        // Reading with reset used up the press, so GetBool is false while the button is still
        // down.
        Assert.False(InputControl.me.GetBool(ButtonName.Jump));
        Assert.Equal(-0.5f, InputControl.me.GetFloat(ButtonName.Horizontal));
        Engine.Frame();                             // still held: no new press
        Assert.False(InputControl.me.GetBool(ButtonName.Jump));
        Assert.True(InputControl.me.IsPressed(ButtonName.Jump));
        input.SetButton("Jump", false);
        Engine.Frame();
        // After the release and one more frame, Jump is no longer pressed.
        Assert.False(InputControl.me.IsPressed(ButtonName.Jump));
    }

    [Fact]
    public void Job18_InputBlocksSimulatedPressesAndButtonNames()
    {
        World.Start();
        Engine.Run(0.1f);
        InputControl.me.BlockDefaultInput(DefaultInputBlock.None, true);
        input.SetButton("Jump", true);
        Engine.Frame();
        // While default input is blocked, a real press is not seen.
        Assert.False(InputControl.me.IsPressed(ButtonName.Jump));
        InputControl.me.SetPressed(ButtonName.TimeFreeze, 0.2f);
        Engine.Frame();
        // SetPressed simulates TimeFreeze held for 0.2 s, even while input is blocked.
        Assert.True(InputControl.me.GetBool(ButtonName.TimeFreeze));
        Engine.Run(0.1f);
        Assert.True(InputControl.me.IsPressed(ButtonName.TimeFreeze));
        Engine.Run(0.2f);
        // Still pressed at 0.1 s, and released by 0.3 s.
        Assert.False(InputControl.me.IsPressed(ButtonName.TimeFreeze));
        InputControl.me.BlockDefaultInput(DefaultInputBlock.None, false);
        Engine.Frame();
        // Unblocking lets the still-held Jump through.
        Assert.True(InputControl.me.IsPressed(ButtonName.Jump));

        Assert.Equal("Space", InputControl.me.GetButtonName(ButtonName.Jump, false));
        Assert.Equal("A / D", InputControl.me.GetButtonName(ButtonName.Horizontal, false));
        // Names of the keys bound to each action.
        Assert.Equal("LM", InputControl.me.GetButtonName(ButtonName.Fire, false));
        string code = InputControl.me.DecodeButtonName(new List<ButtonName> { ButtonName.Jump, ButtonName.TimeFreeze });
        Assert.Equal("@Button_7_Button_8_@", code);
        // DecodeButtonName turns the list into a code, and ReplaceButtonNames puts the key names
        // in its place, each coloured and joined by " / ".
        Assert.Equal("Press <color=#FFCC00>Space</color> / <color=#FFCC00>Q</color>!", InputControl.me.ReplaceButtonNames("Press " + code + "!"));
    }
}
