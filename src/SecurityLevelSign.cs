/*
 * Shows the required security level on a sign. The level number and text2 turn red, and the locked
 * model is shown, when the player holds fewer security cards than securityLevel. Otherwise they
 * turn green and the open model is shown. This runs whenever LevelController raises
 * OnInitializeLevel.
 */
using UnityEngine;
using UnityEngine.UI;

public class SecurityLevelSign : MonoBehaviour
{
    public int securityLevel = 1;
    public Text text;
    public Text text2;
    public GameObject modelLocked;
    public GameObject modelOpen;

    private void Initialize()
    {
        string secLvlTxt = securityLevel.ToString();
        string secCardTxt = text2.text;

        // For example, securityLevel 2 with one card collected gives red text and the locked
        // model.
        if (PlayerCollectables.me.GetNCollectables(CollectableType.SecurityCard) < securityLevel)
        {
            secLvlTxt = SV.MakeColorText(secLvlTxt, Color.red);
            secCardTxt = SV.MakeColorText(secCardTxt, Color.red);
            ToggleLocked(true, secLvlTxt);
        }
        else
        {
            secLvlTxt = SV.MakeColorText(secLvlTxt, Color.green);
            secCardTxt = SV.MakeColorText(secCardTxt, Color.green);
            ToggleLocked(false, secLvlTxt);
        }

        text.text = secLvlTxt;
        text2.text = secCardTxt;
    }

    void OnEnable()
    {
        LevelController.OnInitializeLevel += Initialize;
    }

    void OnDisable()
    {
        LevelController.OnInitializeLevel -= Initialize;
    }

    /// <summary>
    /// Both models are hidden first, so exactly one of them ends up active.
    /// </summary>
    void ToggleLocked(bool locked = true, string s = "")
    {
        modelLocked.SetActive(false);
        modelOpen.SetActive(false);

        if (locked)
        {
            modelLocked.SetActive(true);
            return;
        }

        modelOpen.SetActive(true);
    }
}
