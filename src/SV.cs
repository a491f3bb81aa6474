/*
 * Holds build flags, a shared colour, layer masks and static helpers for colouring rich text,
 * stripping its tags and testing positions against the main camera's screen.
 */
using System.Text.RegularExpressions;
using UnityEngine;

public static class SV
{
    #region Fields - Build ----------------------------------------------
    public static bool isPaidVersion = false;     // only tests turn this on
    public static readonly bool isBeta = false;
    public static readonly bool isCheatBuild = false;
    public static readonly bool isMobile = false;

    public static bool potatoMode { get; set; }
    #endregion

    #region Fields - Game -----------------------------------------------
    public static readonly string catName = "the cat";
    public static readonly Color Color_Button = new Color(1f, 0.8f, 0f);

    /// <summary>
    /// Each access recomputes the mask from the named layers.
    /// </summary>
    public static int floorMask { get { return LayerMask.GetMask("Floor"); } }
    public static int timeFreezeMovementMask { get { return LayerMask.GetMask("Floor", "AntiTimeFreeze"); } }
    public static int enemyMask { get { return LayerMask.GetMask("Enemy"); } }

    /// <summary>
    /// Loads the prefab from Resources on every access instead of caching it.
    /// </summary>
    public static GameObject enemyFormationConnection { get { return Resources.Load<GameObject>("EnemyFormationConnection"); } }
    #endregion

    #region Methods - Text ----------------------------------------------
    public static string MakeColorText(string text, Color color)
    {
        // Alpha is left out; Color_Button (1, 0.8, 0) becomes "<color=#FFCC00>", since 0.8 times
        // 255 rounds to 204, hex CC.
        return "<color=#" + ToHex(color.r) + ToHex(color.g) + ToHex(color.b) + ">" + text + "</color>";
    }

    private static string ToHex(float f)
    {
        // Out-of-range channels are clamped first, so 1.5 still gives FF and -0.2 gives 00.
        return Mathf.RoundToInt(Mathf.Clamp(f, 0f, 1f) * 255f).ToString("X2");
    }

    // The text without its rich text tags
    public static string GetBlankText(string text)
    {
        // Removes everything from a < up to the next >, so a lone < with no closing > is kept.
        return Regex.Replace(text, "<[^>]*>", "");
    }
    #endregion

    #region Methods - Screen --------------------------------------------
    public static bool IsOnScreen(Vector3 position)
    {
        Vector3 p = Camera.main.WorldToScreenPoint(position);
        // The bounds are inclusive: a point exactly on a screen edge counts as on screen.
        return p.x >= 0 && p.x <= Screen.width && p.y >= 0 && p.y <= Screen.height;
    }

    // Margins in pixels beyond the screen's edges
    public static void KillPlayerIfOffScreen(float left, float right, float top, float bottom)
    {
        Vector3 p = Camera.main.WorldToScreenPoint(PlayerCharacter.me.transform.position);
        // Positive margins widen the allowed area; e.g. left 50 kills only once the player's x is
        // below -50 pixels.
        if (p.x < -left || p.x > Screen.width + right || p.y > Screen.height + top || p.y < -bottom)
            PlayerCharacter.me.Kill();
    }
    #endregion
}
