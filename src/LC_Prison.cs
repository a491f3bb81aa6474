/*
 * Sets up the prison level based on whether Stage_1_1 has been visited. If it has, MyStart moves
 * the entrance teleporter onto the exit teleporter and hides the magnetic box. MyLateStart then
 * opens each listed door and removes its switches.
 */
using System.Collections.Generic;
using UnityEngine;

public class LC_Prison : LevelController
{     
    public List<Door> doorsStayOpen;

    public LevelTeleporter entranceTeleporter;
    public LevelTeleporter exitTeleporter;

    public Box_Magnetic magneticBox;

    public override void MyStart()
    {
        // On a first visit this branch is skipped, so the teleporter, box and doors keep their
        // placed state.
        if (PlayerSaveHandler.me.HasVisitedScene(SceneType.Stage_1_1))
        {
            entranceTeleporter.transform.position = exitTeleporter.transform.position;
            magneticBox.gameObject.SetActive(false);
        }
    }

    public override void MyLateStart()
    {
        if (PlayerSaveHandler.me.HasVisitedScene(SceneType.Stage_1_1))
        {
            foreach (Door door in doorsStayOpen)
            {
                door.OpenDoor();
                door.RemoveSwitches();
            }
        }
    }
}
