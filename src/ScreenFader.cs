/*
 * Fades a black UI Image between transparent and opaque, and the first instance to wake stores
 * itself in a static field. StartFading picks the direction and returns how long the fade will
 * take. Update then interpolates alpha each frame, and hides the image once it is fully
 * transparent.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenFader : MonoBehaviour
{
    public static ScreenFader me;
    private Image img = null;
    private bool isFading = false;
    private bool fadeOut = false;
    private float currentAlpha;
    private float startAlpha;
    private float fadeStartTime = 0f, fadeDuration = 0f;


    void Awake()
    {
        if (me != null)
            return;

        me = this;
        img = GetComponent<Image>();
        // Force is required here because fadeOut already starts false, and the first guard would
        // otherwise return early.
        StartFading(false, 0f, true);
    }


    public float StartFading(bool _fadeOut, float _duration = 1f, bool force = false)
    {
        // Already resting in the requested direction, so there is nothing to do.
        if (isFading == false && fadeOut == _fadeOut && force == false)
            return 0f;

        if (isFading == true && fadeOut == _fadeOut && _duration == fadeDuration && force == false)
            return 0f;

        fadeOut = _fadeOut;

        if (_duration == 0f)
        {
            isFading = false;
            currentAlpha = (fadeOut) ? 1f : 0f;

            Color c = Color.black;
            c.a = currentAlpha;
            img.color = c;

            img.enabled = fadeOut;
            return 0f;
        }


        isFading = true;
        startAlpha = currentAlpha;
        fadeStartTime = Time.time;
        fadeDuration = _duration;

        // Scales the time by the remaining distance: fading out over 1s from alpha 0.4 takes 0.6s.
        if (fadeOut)
            fadeDuration *= (1f - currentAlpha);
        else
            fadeDuration *= currentAlpha;

        img.enabled = true;

        return fadeDuration;
    }


    public void SetAlpha(float a)
    {
        currentAlpha = a;
    }


    // Update is called once per frame
    void Update()
    {
        if (isFading == false)
            return;


        float percent = (Time.time - fadeStartTime) / fadeDuration;

        if (fadeOut)
            currentAlpha = Mathf.Lerp(startAlpha, 1f, percent);
        else
            currentAlpha = Mathf.Lerp(startAlpha, 0f, percent);

        Color c = Color.black;
        c.a = currentAlpha;
        img.color = c;

        // Lerp clamps percent, so overshooting a frame still lands exactly on 0 or 1.
        if (percent >= 1f)
        {
            isFading = false;
            img.enabled = fadeOut;
        }
    }







}
