/*
 * Runs the title menu. On start it clears all freezes, places the player and holds them with a
 * Menu freeze, fades in, then reveals the logo, buttons and button texts in timed steps. Continue,
 * and New Game on a save still at Intro, start RunStartScreen. That coroutine locks the buttons,
 * plays the start animation, fades out, then loads the save's last visited scene. New Game on a
 * progressed save instead swaps the buttons for a warning: Yes creates a new save first, No brings
 * the buttons back. Sounds are played by switching their objects off and then on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Rewired.ComponentControls;

public class StartScreen : MonoBehaviour
{
    // Fields
    public static StartScreen me;
    public Animator playerAnimator;
    public List<TouchButton> buttons;
    public List<UnityEngine.UI.Text> buttonTexts;
    public GameObject Logo;
    public GameObject confirmSound;
    public GameObject buttonSound;
    public GameObject notifySound;
    public GameObject newGameWarningUI;
    public List<LocalizationHelper> warningHelpers;
    public GameObject playerPosition;

    // Methods
    //
    // Public Methods
    //
    public void Press_ContinueButton()
    {
        // The scene loaded is whatever the current save last recorded.
        base.StartCoroutine(RunStartScreen());
    }

    public void Press_NewGameButton()
    {
        // A save whose last scene is Intro has no progress to lose, so no warning is needed.
        if (PlayerSaveHandler.me.playerSave.lastSceneVisited == SceneType.Intro)
        {
            base.StartCoroutine(RunStartScreen());
        }
        else
        {
            ToggleNewGameWarning(true);
        }
    }

    public void Press_LanguageButton()
    {
        StringDatabase.me.SwitchToNextLanguage(0);
        SetLanguageButtonText();
        // Switching the object off first restarts the sound even when it is still active from an
        // earlier press.
        buttonSound.SetActive(false);
        buttonSound.SetActive(true);
    }

    public void Press_QuitButton()
    {
        GameController.me.ExitGame();
    }

    public void Press_NewGameButton_Yes()
    {
        // The new save is made before RunStartScreen reads lastSceneVisited, so the scene loaded
        // comes from the fresh save.
        PlayerSaveHandler.me.CreateNewSaveGame();
        ToggleNewGameWarning(false);
        base.StartCoroutine(RunStartScreen());
    }

    public void Press_NewGameButton_No()
    {
        ToggleNewGameWarning(false);
    }

    //
    // Private Methods
    //
    private void Awake()
    {
        // Other scripts reach the menu through this static field, and each newer instance replaces
        // it.
        me = this;
    }

    private void Start()
    {
        // Existing freezes are cleared before the Menu freeze is added, so the menu freeze is the
        // only one left.
        PlayerMovement.me.RemoveAllFreezes();
        TimeFreezer.me.RemoveAllFreezes();
        PlayerMovement.me.SetToPosition(playerPosition.transform.position, true);
        PlayerMovement.me.AddFreeze(MovementFreeze.Menu);
        
        // Alpha is forced to 1 so the fade always starts from a fully covered screen.
        ScreenFader.me.SetAlpha(1f);
        ScreenFader.me.StartFading(false, 1f, true);
        
        // Buttons, texts, logo and sounds start hidden so that ShowButtons can reveal them in
        // order.
        ToggleButtons(false);
        newGameWarningUI.SetActive(false);
        confirmSound.SetActive(false);
        buttonSound.SetActive(false);
        notifySound.SetActive(false);
        
        foreach (UnityEngine.UI.Text current in buttonTexts)
        {
            current.enabled = false;
        }
        Logo.SetActive(false);
        
        SetLanguageButtonText();
        base.StartCoroutine(ShowButtons());
    }

    private void ToggleButtons(bool _on)
    {
        foreach (TouchButton current in buttons)
        {
            current.gameObject.SetActive(_on);
        }
        if (!_on)
        {
            return;
        }
        // After all buttons are turned on, the first one is hidden again while the save's last
        // scene is Intro.
        buttons[0].gameObject.SetActive(PlayerSaveHandler.me.playerSave.lastSceneVisited != SceneType.Intro);
    }

    private void ToggleNewGameWarning(bool _show)
    {
        // The menu buttons and the warning are never shown together: showing one hides the other.
        this.ToggleButtons(!_show);
        this.newGameWarningUI.SetActive(_show);
        if (_show)
        {
            foreach (LocalizationHelper current in this.warningHelpers)
            {
                current.SetText();
            }
            // The warning texts are refreshed before the notify sound restarts, so they match the
            // current language.
            this.notifySound.SetActive(false);
            this.notifySound.SetActive(true);
        }
    }

    private void SetLanguageButtonText()
    {
        // Index 3 holds the language label, so buttonTexts needs at least four entries.
        buttonTexts[3].text = StringDatabase.me.GetCurrentLocalizationName();
    }

    private IEnumerator ShowButtons()
    {
        MusicFader.me.StartFading(false, 0.5f, true, MusicType.Level);
        
        // Timeline: the buttons, logo and camera effect appear at 1 s, the texts at 1.5 s, and the
        // effect stops at 2.5 s.
        yield return new WaitForSeconds(1f);
        ToggleButtons(true);
        CameraEffects.me.StartGameEffect(true);
        this.Logo.SetActive(true);
        yield return new WaitForSeconds(0.5f);
        
        foreach (UnityEngine.UI.Text current in this.buttonTexts)
        {
            current.enabled = true;
        }
        yield return new WaitForSeconds(1f);
        
        CameraEffects.me.StartGameEffect(false);
    }

    private IEnumerator RunStartScreen()
    {
        foreach (TouchButton current in buttons)
        {
            // Locking the buttons keeps another press from starting a second coroutine and a
            // second scene load.
            current.interactable = false;
        }
        this.playerAnimator.SetBool("Start", true);
        
        CameraEffects.me.StartGameEffect(true);
        this.confirmSound.SetActive(true);
        
        yield return new WaitForSeconds(1f);
        
        ScreenFader.me.StartFading(true ,1f, true);
        MusicFader.me.StartFading(true, 1f, true, MusicType.Level);
        
        // The screen and music fades run for 1 s, and this wait lets them finish before the scene
        // loads.
        yield return new WaitForSeconds(1f);
        SceneController.me.LoadScene(PlayerSaveHandler.me.playerSave.lastSceneVisited);
    }
}
