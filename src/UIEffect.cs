/*
 * Drives one-shot and repeating effects on a UI Text or Image: colour fades, radial fills, scale
 * pulses and cycling through a list of sprite images. Start reads the inspector flags and launches
 * the matching scale coroutine, and it records whether a text or image is assigned. LateUpdate
 * then advances any fade or fill from its start time in unscaled seconds. FixedUpdate steps
 * the sprite cycle. The public methods start fades, fills or the target pulse later on. Fades run
 * on unscaled time, but the scale coroutines wait in scaled time, so a paused timescale freezes
 * only the pulses.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIEffect : MonoBehaviour {

    public Text myText;
    public Image myImage;

    private Color myTextColor;
    public Color myImageColor;

    private bool hasText;
    private bool hasImage;

    public RectTransform myRectTransform;

    public float colorChangeDuration = 2.0f;
    public float changeSpriteDuration = 0.1f;
    public float switchSpriteTime = 1f;
    public float sizeChangeSpeed = 1.1f;

    private float colorStartTime;
    private float fillStartTime;

    private Color currentColor;

    public bool fadeColor = false;

    public Color targetColor;

    public bool changeSize = false;

    public bool bButtonEffect = false;
    public bool levelIntroEffect = false;
    public bool activeTargetEffect = false;
    public bool eventNotifyEffect = false;

    public bool enemyGuardEffect = false;

    public bool fillImage = false;
    private float fillDuration = 0f;

    public bool doSwitchSprites = false;

    public List <Image> switchSprites = null;

    public bool switchSpritesOnce = false;

    public bool useImageColor = false;
    public bool isPlayerHealthBar = false;

    /// <summary>
    /// Index of the sprite currently shown in switchSprites.
    /// </summary>
    private int spriteIndex = 0;

    private bool isText;

    private void Awake () {
        myRectTransform = GetComponent<RectTransform>();
    }

    /// <summary>
    /// hasText and hasImage are only set at the end of Start, so a fade begun earlier in Start by a
    /// coroutine colours nothing until the first LateUpdate.
    /// </summary>
    void Start () {
        if (fadeColor) {
            colorStartTime = Time.unscaledTime;
        }

        if (changeSize) {
            StartCoroutine(FontSizeChangeEffect());
        }

        if (bButtonEffect) {
            StartCoroutine(BButtonEffect(sizeChangeSpeed));
        }

        if (levelIntroEffect) {
            StartCoroutine(LevelIntroEffect());
        }

        if (eventNotifyEffect) {
            StartCoroutine(EventNotifyEffect());
        }

        if (enemyGuardEffect) {
            StartCoroutine(EnemyGuardEffect());
        }

        if (myText != null) {
            hasText = true;
        }

        if (myImage != null) {
            hasImage = true;
        }
    }

    /// <summary>
    /// Sets the colour a text fade starts from; without this call the text fades from the default
    /// colour, which is transparent black.
    /// </summary>
    public void Initialize (Color c) {
        this.myTextColor = c;
    }

    public void ToggleSwitchSprite (bool switchsprite = false) {
        this.doSwitchSprites = switchsprite;
    }

    void LateUpdate () {
        if (fadeColor) {
            // Step is the fraction of colorChangeDuration that has elapsed, e.g. one second into a
            // 2-second fade gives 0.5. Color.Lerp clamps it, so the colour stays on the target
            // once the step passes 1, and the flag then clears.
            float step = (Time.unscaledTime - colorStartTime) / colorChangeDuration;
            if (hasText) {
                currentColor = Color.Lerp(myTextColor, targetColor, step);
                myText.color = currentColor;
                if (step > 1.0f) {
                    fadeColor = false;
                }
            }

            if (hasImage) {
                currentColor = Color.Lerp(myImageColor, targetColor, step);
                myImage.color = currentColor;

                if (step > 1.0f) {
                    fadeColor = false;
                }
            }
        }

        if (fillImage) {
            // The fill measures from its own start, which FillImage sets.
            float step = (Time.unscaledTime - fillStartTime) / fillDuration;
            myImage.fillAmount = step;

            if (step > 1.0f) {
                fillImage = false;
            }
        }
    }

    void FixedUpdate () {
        float step = (Time.unscaledTime - colorStartTime) / colorChangeDuration;

        // switchSpriteTime is an absolute unscaled time. Each swap pushes it changeSpriteDuration
        // ahead, so with the default of 1 nothing switches in the first second.
        if (doSwitchSprites && Time.unscaledTime > switchSpriteTime) {
            if (switchSprites == null || switchSprites.Count == 0) {
                return;
            }

            switchSpriteTime = Time.unscaledTime + changeSpriteDuration;

            for (int i = 0; i < switchSprites.Count; i++) {

                if (this.spriteIndex == i)
                {
                    switchSprites[i].gameObject.SetActive(true);
                    // While a fade is active, the shown sprite is lerped from its own current
                    // colour each swap, so it approaches the target in steps rather than along a
                    // fixed line.
                    if (fadeColor) {
                        Image curImage = switchSprites[i].GetComponent<Image>();
                        curImage.color = Color.Lerp(curImage.color, targetColor, step);
                        
                        if (step > 1.0f) {
                            fadeColor = false;
                        }
                    }

                } else {
                    switchSprites[i].gameObject.SetActive(false);
                }
            } 
            // The index resets when it passes the last sprite, so with four sprites it cycles 0, 1, 2, 3.
            // In once mode switching stops right after the last sprite has been shown.
            this.spriteIndex++;
            if (this.spriteIndex == switchSprites.Count && !switchSpritesOnce) {
                this.spriteIndex = 0;
                return;

            } else if (this.spriteIndex == switchSprites.Count) {
                doSwitchSprites = false;
            } 
        }
    }

    /// <summary>
    /// Restarts the fade clock. LateUpdate then blends from the stored text or image colour to the
    /// new target over colorChangeDuration.
    /// </summary>
    public void FadeColor (Color newcol) {
        colorStartTime = Time.unscaledTime;
        fadeColor = true;
        targetColor = newcol;
    }

    public void FadeColor (Color startcol, Color newcol) {
        myTextColor = startcol;
        myImageColor = startcol;
        colorStartTime = Time.unscaledTime;
        fadeColor = true;
        targetColor = newcol;
    }

    /// <summary>
    /// Fades to clear while shrinking by 0.95 twenty times, about 0.36 of the starting scale, over
    /// roughly 0.4 scaled seconds.
    /// </summary>
    IEnumerator EnemyGuardEffect () {
        FadeColor(Color.clear);

        for (int i = 0; i<20; i++) {
            myRectTransform.localScale = myRectTransform.localScale * .95f;
            yield return new WaitForSeconds(.02f);
        }

    }

    /// <summary>
    /// Grows slightly (1.001^20 ≈ 1.02) and then shrinks (0.975^20 ≈ 0.60), ending near 0.61 of the
    /// original scale.
    /// </summary>
    IEnumerator FontSizeChangeEffect () {

        for (int i = 0; i<20; i++) {
            myRectTransform.localScale = myRectTransform.localScale * 1.001f;
            yield return new WaitForSeconds(.01f);
        }

        for (int i = 0; i<20; i++) {
            myRectTransform.localScale = myRectTransform.localScale * .975f;
            yield return new WaitForSeconds(.02f);
        }   

    }

    IEnumerator LevelIntroEffect () {
        yield return new WaitForSeconds(1.0f);
    }

    /// <summary>
    /// Multiplies the scale by speed twenty times; with the default 1.1 the result is about 6.7
    /// times the starting size.
    /// </summary>
    IEnumerator BButtonEffect (float speed = 1.1f) {
        for (int i = 0; i<20; i++) {
            myRectTransform.localScale = myRectTransform.localScale * speed;
            yield return new WaitForSeconds(.01f);
        }
    }

    /// <summary>
    /// Without an image there is nothing to fill, so the call is ignored.
    /// </summary>
    public void FillImage (float filldur = 5f) {
        if (myImage == null) {
            return;
        }

        this.fillStartTime = Time.unscaledTime;
        this.fillDuration = filldur;
        this.fillImage = true;
    }

    public void ActiveTargetEffect () {
        StartCoroutine(TargetEffect());
    }

    /// <summary>
    /// Fades out while growing to about 1.64 times its size (1.025^20).
    /// </summary>
    IEnumerator EventNotifyEffect () {
        FadeColor(Color.clear);

        for (int i = 0; i<20; i++) {
            myRectTransform.localScale = myRectTransform.localScale * 1.025f;
            yield return new WaitForSeconds(.02f);
        }

    }
    /// <summary>
    /// Fades out while growing to about 4.25 times its size (1.075^20).
    /// </summary>
    IEnumerator TargetEffect () {
        FadeColor(Color.clear);

        for (int i = 0; i<20; i++) {
            myRectTransform.localScale = myRectTransform.localScale * 1.075f;
            yield return new WaitForSeconds(.02f);
        }

    }
}
