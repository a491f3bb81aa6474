/*
 * Snaps the camera to a start position at level start and, once the level has begun, kills the
 * player on each physics step if they are off screen.
 */
using UnityEngine;

public class LC_Stage_1_Run : LevelController
{
    public GameObject firstCameraPosition;
    public override void MyStart()
    {
        ResetCamera();
    }

    void FixedUpdate()
    {
        if (levelIsStarted)
        {
            SV.KillPlayerIfOffScreen(100f, 100f, 1000f, 100f);
        }
    }

    void ResetCamera()
    {
        CameraMover.me.MoveTo_Duration(firstCameraPosition.transform.position, 0f);

    }


}
