/*
 * Sends the player to the main menu once the message UI reports it is done, listening only while
 * enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class LC_CatPrison : LevelController
{    
    private void OnEnable ()
    {
        UI_Messages.OnMessageDone += EndGame;
    }

    private void OnDisable ()
    {
        UI_Messages.OnMessageDone -= EndGame;
    }

    private void EndGame ()
    {
        ChangeScene (SceneType.MainMenu, true);
    }
}
