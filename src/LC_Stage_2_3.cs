/*
 * Drives a moving-platform ride. When the start platform begins moving, the camera pans to a fixed
 * spot over six seconds, every collected platform is activated, every spawner spawns, and the
 * Brizzels turn deadly five seconds later. When the final platform starts moving, the Brizzels are
 * disarmed and the camera goes back to the player. Player death cancels any pending arming, resets
 * the camera and disarms the Brizzels. The platform and spawner lists are built once in MyAwake
 * from child objects.
 */
using System.Collections.Generic;
using UnityEngine;

public class LC_Stage_2_3 : LevelController
{

    public MovingPlatform startMovingPlatform;
    public MovingPlatform finalMovingPlatform;
    private List<MovingPlatform> platforms;
    public GameObject platformMainGO;
    private List<EnemySpawner> spawners;
    public GameObject spawnerMainGO;
    public GameObject camPosition;

    public List<Brizzel> randBrizzler;

    // The MovingPlatforms under platformMainGO's Platform_ children (LC_Stage_2_5 collects its own so too)
    public static List<MovingPlatform> CollectPlatforms(GameObject platformMainGO)
    {
        List<MovingPlatform> platforms = new List<MovingPlatform>();

        for (int i = 0; i < platformMainGO.transform.childCount; i++)
        {
            Transform platform = platformMainGO.transform.GetChild(i);
            // Only direct children whose name contains "Platform_" are searched, and only one
            // level below them. A matching child without a MovingPlatform component adds a null
            // entry.
            if (platform.name.Contains("Platform_"))
            {
                for (int j = 0; j < platform.childCount; j++)
                {
                    Transform child = platform.GetChild(j);
                    if (child.name.Contains("MovingPlatform"))
                    {
                        platforms.Add(child.GetComponent<MovingPlatform>());
                    }
                }
            }
        }
        return platforms;
    }

    public override void MyAwake()
    {
        platforms = CollectPlatforms(platformMainGO);
        spawners = new List<EnemySpawner>();

        for (int i = 0; i < spawnerMainGO.transform.childCount; i++)
        {
            Transform spawner = spawnerMainGO.transform.GetChild(i);
            // Every direct child is added whether or not it has an EnemySpawner, so each child is
            // expected to carry one.
            spawners.Add(spawner.GetComponent<EnemySpawner>());
        }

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
        foreach (EnemySpawner spawner in spawners)
        {
            spawner.Spawn();
        }
        // If the player dies within these 5 s, ResetEvent's CancelInvoke drops the pending call.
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
        finalMovingPlatform.OnStartMoving += FinishEvent;
        PlayerCharacter.OnPlayerDeath += ResetEvent;

    }

    void OnDisable()
    {
        startMovingPlatform.OnStartMoving -= StartEvent;
        finalMovingPlatform.OnStartMoving -= FinishEvent;
        PlayerCharacter.OnPlayerDeath -= ResetEvent;

    }

}
