/*
 * Runs the same platform ride as LC_Stage_2_3, without spawners or a finish platform. The start
 * platform moving pans the camera, activates the platforms found by LC_Stage_2_3.CollectPlatforms,
 * and arms the Brizzels after 5 s. Player death cancels the arming and disarms them. FinishEvent
 * is public, but nothing in this class subscribes it.
 */
using System.Collections.Generic;
using UnityEngine;

public class LC_Stage_2_5 : LevelController
{

    public MovingPlatform startMovingPlatform;
    private List<MovingPlatform> platforms;
    public GameObject platformMainGO;
    public GameObject camPosition;

    public List<Brizzel> randBrizzler;

    public override void MyAwake()
    {
        platforms = LC_Stage_2_3.CollectPlatforms(platformMainGO);
    }

    public override void MyStart()
    {
        ToggleBrizzler(false);

    }

    public void StartEvent()
    {
        CameraMover.me.MoveTo_Duration(camPosition.transform.position, 6f);

        foreach (MovingPlatform platform in platforms)
        {
            platform.ToggleActive(true);
        }
        // ResetEvent's CancelInvoke cancels this call if the player dies first.
        Invoke("ActivateBrizzler", 5f);
    }

    void ActivateBrizzler()
    {
        ToggleBrizzler(true);
    }

    void ToggleBrizzler(bool _on)
    {
        foreach (Brizzel item in randBrizzler)
        {
            item.ToggleDeadly(_on);
        }
    }

    public void FinishEvent()
    {
        ToggleBrizzler(false);
        CameraMover.me.MoveToPlayer(12f);

    }

    public void ResetEvent()
    {
        CameraMover.me.Reset();
        CancelInvoke();
        ToggleBrizzler(false);

    }

    void OnEnable()
    {
        startMovingPlatform.OnStartMoving += StartEvent;
        PlayerCharacter.OnPlayerDeath += ResetEvent;

    }

    void OnDisable()
    {
        startMovingPlatform.OnStartMoving -= StartEvent;
        PlayerCharacter.OnPlayerDeath -= ResetEvent;

    }

}
