/*
 * Handles the player's damage from crashing into other characters and the whole death sequence. A
 * death darkens the screen, raises OnPlayerDeath, takes one life and saves the game. It then
 * either revives the player at the respawn position or goes to game over. Game over either
 * restores three lives and reloads the scene, or shows the continue buttons. A short per-character
 * hit cooldown in nextHitTimes stops a contact that lasts several physics steps from dealing
 * damage on every step.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerCharacter : Character 
{
    public static PlayerCharacter me;

    public delegate void PlayerDeathAction();
    public static event PlayerDeathAction OnPlayerDeath;

    public List<GameObject> playerModel;
    public GameObject lineMovementEffect;
    public GameObject playerDeathEffect;

    public bool isBotdy;

    // Prevents, that an already dead enemy gets retriggered into being defeated
    private Dictionary<Character, float> nextHitTimes;

    public override void MyAwake()
    {
        // Only the first instance to run MyAwake becomes the static me and gets its hit
        // dictionary, and every later instance returns here untouched.
        if (me != null)
        {
            return;
        }

        me = this;
        isPlayer = true;
        ToggleDamageOnCrash(false);

        lineMovementEffect.SetActive(false);

        nextHitTimes = new Dictionary<Character, float>();
    }

    /// <summary>
    /// Any active magnet effect is switched off before the death coroutine starts.
    /// </summary>
    public override void MyDie(bool isReset = false)
    {
        if (PlayerEffects.me.magnetIsActive)
        {
            PlayerEffects.me.ToggleMagnetEffect(null, false);
        }
        StartCoroutine(RunDeathFancy());
    }

    /// <summary>
    /// The health bar gets the current hp, and the damage effects get the ratio, for example 30 of
    /// a maxHP of 100 gives 0.3.
    /// </summary>
    public override void MyChangeHP(float amount, bool force)
    {
        PlayerResources.me.SetValue(ResourceType.HP, hp);
        if (PlayerEffects.me != null)
        {
            PlayerEffects.me.UpdateDamageEffects(hp / maxHP);

        }
    }

    public void SetMaxHP(float _val)
    {
        maxHP = _val;
    }

    /// <summary>
    /// This runs on every physics step while touching, so the cooldown check is what keeps damage
    /// to one hit per character per half second. A collider that carries a ColliderHelper is
    /// resolved to its owning character first, and only otherwise is a Character on the collider's
    /// own object used.
    /// </summary>
    void OnCollisionStay2D(Collision2D coll)
    {
        // We bumped into another enemy
        ColliderHelper helper = coll.collider.gameObject.GetComponent<ColliderHelper>();
        if (helper != null)
        {
            Character other = helper.myChar;
            if (!CanHitCharacter(other))
            {
                return;
            }
            AddHitCharacter(other);
            if (other.damageOnCrash)
            {
                float dmg = other.GetCrashDamage();
                ChangeHP(-dmg);
            }
            return;
        }

        Character ch = coll.collider.gameObject.GetComponent<Character>();
        if (ch == null || !CanHitCharacter(ch))
        {
            return;
        }

        AddHitCharacter(ch);
        if (ch.damageOnCrash)
        {
            float dmg = ch.GetCrashDamage();
            ChangeHP(-dmg);
        }
    }

    /// <summary>
    /// Deals the player's crash damage to the touched object. The first match among a character, a
    /// shot or a collectable wins. A character still on cooldown falls through to the shot and
    /// collectable checks.
    /// </summary>
    public void TryHitEnemyWithCrash(GameObject other)
    {
        Character ch = other.GetComponent<Character>();
        if (ch != null && CanHitCharacter(ch))
        {
            AddHitCharacter(ch);
            ch.ChangeHP(-GetCrashDamage());
            return;
        }

        Shot shot = other.GetComponent<Shot>();
        if (shot != null)
        {
            shot.HitOther(-GetCrashDamage());
            return;
        }

        Collectable c = other.GetComponent<Collectable>();
        if (c != null)
        {
            c.Collect();
            return;
        }
    }

    /// <summary>
    /// A hit is allowed if this character was never hit or the stored time has passed. For example,
    /// a hit at time 10.0 stores 10.5, so contact at 10.4 is ignored and contact at 10.6 counts
    /// again.
    /// </summary>
    private bool CanHitCharacter(Character ch)
    {
        return  !nextHitTimes.ContainsKey(ch) || Time.time > nextHitTimes[ch];
    }

    /// <summary>
    /// The entry is overwritten, not added, so each character keeps exactly one pending time.
    /// </summary>
    private void AddHitCharacter(Character ch)
    {
        // Prevent event tiggering for our to be defeated character (Work-around)
        nextHitTimes[ch] = Time.time + 0.5f;
    }

    /// <summary>
    /// Same sequence as RunDeathFancy, but shows the life count through UI_LifeLost, first the old
    /// count and then the new one half a second later.
    /// </summary>
    private IEnumerator RunDeath()
    {
        PlayerEffects.me.DeathEffect();
        PlayerMovement.me.AddFreeze(MovementFreeze.Dead);

        yield return new WaitForSeconds(1f);
        float fadeDur = ScreenFader.me.StartFading(true, 1f);
        yield return new WaitForSeconds(fadeDur + 0.5f);

        if (OnPlayerDeath != null)
            OnPlayerDeath();

        // The life is spent and saved before the branch, so 1 life becomes 0 and still revives,
        // while 0 becomes -1 and leads to game over.
        int nLives = Mathf.RoundToInt(PlayerResources.me.GetValue(ResourceType.Lives));
        int newNLives = nLives - 1;
        PlayerResources.me.SetValue(ResourceType.Lives, newNLives);
        PlayerSaveHandler.me.SaveGame(0f);

        if (newNLives >= 0)
        {
            UI_LifeLost.me.SetText("x" + nLives.ToString());
            UI_LifeLost.me.ToggleVisible(true);
            yield return new WaitForSeconds(0.5f);
            UI_LifeLost.me.SetText("x" + newNLives.ToString(), true);
            yield return RunRevive();
        }
        else
        {
            StartCoroutine(RunGameOver());
        }
    }

    /// <summary>
    /// Waits 1 second, then starts a fade and waits for its reported duration plus half a second.
    /// Only after that is OnPlayerDeath raised, so subscribers such as platforms with
    /// resetOnPlayerDeath reset after the fade has run.
    /// </summary>
    private IEnumerator RunDeathFancy()
    {
        PlayerEffects.me.DeathEffect();
        PlayerMovement.me.AddFreeze(MovementFreeze.Dead);

        yield return new WaitForSeconds(1f);
        float fadeDur = ScreenFader.me.StartFading(true, 1f);
        yield return new WaitForSeconds(fadeDur + 0.5f);

        if (OnPlayerDeath != null)
            OnPlayerDeath();

        int nLives = Mathf.RoundToInt(PlayerResources.me.GetValue(ResourceType.Lives));
        int newNLives = nLives - 1;
        PlayerResources.me.SetValue(ResourceType.Lives, newNLives);
        PlayerSaveHandler.me.SaveGame(0f);

        // A revive happens while the new count is zero or more, and the count is shown as an
        // on-screen text effect.
        if (newNLives >= 0)
        {
            yield return new WaitForSeconds(0.5f);
            CameraEffects.me.ShowLostLifeUIEffect();
            CameraEffects.me.ShowText("x" + newNLives.ToString(), Color.white, 0.5f, 0.5f, true, 3f, 1.01f, 36);
            yield return RunRevive();
        }
        else
        {
            StartCoroutine(RunGameOver());
        }
    }

    /// <summary>
    /// Starts the game over routine directly, without running the death sequence first
    /// </summary>
    public void LevelStart_GameOver()
    {
        StartCoroutine(RunGameOver());
    }

    /// <summary>
    /// Starts the music fade and the game-over effect, waits 4.5 seconds, and then branches on the
    /// SV flags.
    /// </summary>
    private IEnumerator RunGameOver()
    {
        MusicFader.me.StartFading(true, 1f, true, MusicType.Level);
        CameraEffects.me.ToggleGameOverEffect(true);

        yield return new WaitForSeconds(4.5f);

        // With either flag set, lives are restored at once and no continue buttons appear.
        if (SV.isBeta || SV.isPaidVersion)
        {
            RestoreLives();
        }
        else
        {
            StartCoroutine(Run_ShowGameOverButtons());
        }
    }

    void OnDisable()
    {
        ResetAdEvents();
    }

    private void RestoreLives()
    {
        ResetAdEvents();
        StartCoroutine(RunRestoreLivesFancy());
    }

    private void Error_RestoreLives()
    {
        ResetAdEvents();
        StartCoroutine(Run_ShowGameOverButtons());
    }

    /// <summary>
    /// Cuts straight to the faded state, shows the continue buttons and text, then fades back in
    /// over half a second before the game-over effect is turned off.
    /// </summary>
    private IEnumerator Run_ShowGameOverButtons()
    {
        ScreenFader.me.StartFading(true, 0f);
        UIStatic.me.ToggleGameOverButtons(true);
        UI_LifeLost.me.SetText("Continue?", false);
        UI_LifeLost.me.ToggleVisible(true);
        ScreenFader.me.StartFading(false, 0.5f);
        yield return new WaitForSeconds(0.5f);
        CameraEffects.me.ToggleGameOverEffect(false);
    }

    /// <summary>
    /// Hides the game-over UI, freezes movement with the Menu reason and then runs the same
    /// life-restore sequence.
    /// </summary>
    public void PrepareWatchAd()
    {
        ScreenFader.me.StartFading(true, 0f);
        UI_LifeLost.me.ToggleVisible(false);
        UIStatic.me.ToggleGameOverButtons(false);
        PlayerMovement.me.AddFreeze(MovementFreeze.Menu);
        StartCoroutine(RunRestoreLivesFancy());
    }

    public void ResetAdEvents()
    {
    }
    private IEnumerator RunRestoreLives()
    {
        int nLives = Mathf.RoundToInt(PlayerResources.me.GetValue(ResourceType.Lives));
        UI_LifeLost.me.SetText("x" + Mathf.Max(0, nLives).ToString());
        UI_LifeLost.me.ToggleVisible(true);

        yield return new WaitForSeconds(1f);

        // A count of zero or more gains three lives. A negative count, such as -1 after the last
        // death, is set to exactly 3 rather than ending at 2.
        if (nLives >= 0)
        {
            PlayerResources.me.ChangeValue(ResourceType.Lives, 3);
        }
        else
        {
            PlayerResources.me.SetValue(ResourceType.Lives, 3);
        }
        nLives = Mathf.RoundToInt(PlayerResources.me.GetValue(ResourceType.Lives));
        UI_LifeLost.me.SetText("x" + nLives.ToString());

        PlayerSaveHandler.me.SaveGame(0f);

        yield return new WaitForSeconds(1f);

        UI_LifeLost.me.ToggleVisible(false);
        
        yield return RunReloadLevel();
    }

    /// <summary>
    /// Works like RunRestoreLives, but shows the new count through camera effects instead of
    /// UI_LifeLost, then saves and reloads.
    /// </summary>
    private IEnumerator RunRestoreLivesFancy()
    {
        int nLives = Mathf.RoundToInt(PlayerResources.me.GetValue(ResourceType.Lives));
        
        yield return new WaitForSeconds(1f);
        if (nLives >= 0)
        {
            PlayerResources.me.ChangeValue(ResourceType.Lives, 3);
        }
        else
        {
            PlayerResources.me.SetValue(ResourceType.Lives, 3);
        }
        nLives = Mathf.RoundToInt(PlayerResources.me.GetValue(ResourceType.Lives));
        CameraEffects.me.ShowRestoreLifesUIEffect();
        CameraEffects.me.ShowText("x" + nLives.ToString(), Color.blue, 0.5f, 0.5f, true, 3f, 1.01f, 74);

        PlayerSaveHandler.me.SaveGame(0f);

        yield return new WaitForSeconds(1f);

        yield return RunReloadLevel();
    }

    /// <summary>
    /// Refills HP with force, moves the player to the respawn point and detaches them from any
    /// platform parent. The Dead freeze is lifted only after the fade-in has finished, so input
    /// returns once the screen is visible.
    /// </summary>
    private IEnumerator RunRevive()
    {
        ChangeHP(maxHP, true);
        PlayerMovement.me.SetToPosition(LevelController.me.GetRespawnPosition(), true);
        PlayerMovement.me.SetParent(null);
        ShowPlayerModel(true);

        PlayerEffects.me.UpdateDamageEffects(1f);

        yield return new WaitForSeconds(1f);

        UI_LifeLost.me.ToggleVisible(false);

        float fadeDur = ScreenFader.me.StartFading(false, 1f);
        yield return new WaitForSeconds(fadeDur + 0.5f);
        PlayerMovement.me.RemoveFreeze(MovementFreeze.Dead);
    }

    /// <summary>
    /// Puts the player at the respawn point with full HP and then loads the level's scene. The Dead
    /// freeze is swapped for LevelEnd, so movement stays frozen through the load.
    /// </summary>
    private IEnumerator RunReloadLevel()
    {
        ChangeHP(maxHP, true);
        PlayerMovement.me.SetToPosition(LevelController.me.GetRespawnPosition(), true);
        PlayerMovement.me.SetParent(null);
        ShowPlayerModel(true);

        yield return new WaitForSeconds(1f);

        SceneController.me.LoadScene(LevelController.me.sceneType);
        PlayerMovement.me.RemoveFreeze(MovementFreeze.Dead);
        PlayerMovement.me.AddFreeze(MovementFreeze.LevelEnd);
    }

    /// <summary>
    /// The line-movement effect is only touched when isLineMovementEffect is true, and then it is
    /// shown exactly while the model is hidden.
    /// </summary>
    public void ShowPlayerModel(bool show, bool isLineMovementEffect = false)
    {
        foreach (GameObject item in playerModel)
        {
            item.SetActive(show);
        }

        if (!show && isLineMovementEffect)
        {
            lineMovementEffect.SetActive(true);
        }
        else if (show && isLineMovementEffect)
        {
            lineMovementEffect.SetActive(false);
        }
    }
}
