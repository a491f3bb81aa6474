/*
 * Keeps a single persistent instance across scene loads, and any later duplicate destroys itself.
 * ExitGame saves through the player save handler before quitting the application.
 */
using UnityEngine;

public class GameController : MonoBehaviour
{
    public static GameController me;

    #region Methods - MonoBehaviors & Awake
    private void Awake()
    {
        if (me != null)
        {
            Destroy(gameObject);
            return;
        }

        me = this;
        DontDestroyOnLoad(this.gameObject);
    }
    #endregion

    #region Methods - Set -----------------------------------------------
    public void ExitGame()
    {
        PlayerSaveHandler.me.ActualSaveGame(true);
        Application.Quit();
    }
    #endregion
}
