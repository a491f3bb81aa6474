/*
 * Runs a closed mini-boss arena. When the player enters the trigger, both doors close, the door
 * Brizzels turn deadly, the camera pans, and the boss spawns one second later. StartBossFight
 * swaps in the fight models after 0.6 s. Winning reopens the doors, returns the camera to the
 * player, speeds up the platform and switches off side spawners that never spawned. Player death
 * calls ResetEvent, which reopens only the entrance and brings back the calm models and all side
 * spawners. The eventIsStarted flag stops a second trigger entry from restarting the event until a
 * reset.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LC_Stage_1_MiniBoss : LevelController
{
    public Door door_entrance;
    public Door door_exit;
    public List<Brizzel> doorBrizzel;
    public GameObject otherBrizzelMainGO;
    /// <summary>
    /// Filled in MyAwake from the direct children of otherBrizzelMainGO; a child with no Brizzel
    /// component is skipped.
    /// </summary>
    private List<Brizzel> otherBrizzel;
    public GameObject fightActiveModels;
    public GameObject fightInactiveModels;

    public MovingPlatform movingPlatform;

    public List<GameObject> cameraMovePositions;

    public EnemySpawner bossSpawner;
    public List<EnemySpawner> otherSpawners;
    /// <summary>
    /// StartEvent sets this and ResetEvent clears it. WinBossFight leaves it set, so walking back
    /// into the trigger after a win starts nothing.
    /// </summary>
    bool eventIsStarted = false;

    public override void MyAwake()
    {
        otherBrizzel = new List<Brizzel>();
        for (int i = 0; i < otherBrizzelMainGO.transform.childCount; i++)
        {
            Brizzel myBrizzel = otherBrizzelMainGO.transform.GetChild(i).gameObject.GetComponent<Brizzel>();
            if (myBrizzel != null)
            {
                otherBrizzel.Add(myBrizzel);
            }
        }

    }

    public override void MyStart()
    {
        foreach (Brizzel item in doorBrizzel)
        {
            item.ToggleDeadly(false);
        }

        StartCoroutine(ToggleUmgebung(false));
    }

    void StartEvent()
    {
        eventIsStarted = true;
        door_entrance.CloseDoor();
        door_exit.CloseDoor();
        foreach (Brizzel item in doorBrizzel)
        {
            item.ToggleDeadly(true);
        }

        StartCoroutine(RunStartEvent());

    }
    IEnumerator RunStartEvent()
    {
        
        CameraMover.me.MoveTo_Duration(cameraMovePositions[0].transform.position, 1f);

        yield return new WaitForSeconds(1f);

        // The player can die during the one-second pan, and then no boss is spawned.
        if (!PlayerCharacter.me.isDead) 
        {
            bossSpawner.Spawn();
        }

    }

    void ResetEvent()
    {
        eventIsStarted = false;
        door_entrance.OpenDoor();
        // The exit stays shut on reset; only WinBossFight opens it.
        door_exit.CloseDoor();
        // Cancels a SpeedUpElevator still pending from WinBossFight's one-second Invoke.
        CancelInvoke();
        foreach (Brizzel item in doorBrizzel)
        {
            item.ToggleDeadly(false);
        }
        foreach (EnemySpawner item in otherSpawners)
        {
            item.gameObject.SetActive(true);
        }

        StartCoroutine(ToggleUmgebung(false));

        CameraMover.me.Reset();
        
    }

    void SpeedUpElevator()
    {
        movingPlatform.SetSpeed(20f);
    }

    public override void StartBossFight(EnemyCharacter bossChar)
    {
        StartCoroutine(ToggleUmgebung());


    }

    /// <summary>
    /// Activating waits 0.6 s before swapping the models, while deactivating swaps at once. The
    /// trailing 0.1 s wait delays nothing for the caller, because StartCoroutine does not wait for
    /// the coroutine.
    /// </summary>
    IEnumerator ToggleUmgebung(bool active = true)
    {
        if (active)
        {
            yield return new WaitForSeconds(0.6f);
            fightActiveModels.SetActive(true);
            fightInactiveModels.SetActive(false);
        }
        else
        {
            fightActiveModels.SetActive(false);
            fightInactiveModels.SetActive(true);
        }

        yield return new WaitForSeconds(0.1f);
    }

    public override void WinBossFight(EnemyCharacter bossChar)
    {
        door_entrance.OpenDoor();
        door_exit.OpenDoor();

        CameraMover.me.MoveToPlayer(8f);
        // Invoke looks the method up by its string name, so renaming SpeedUpElevator needs this
        // string changed too.
        Invoke("SpeedUpElevator",1f);
        foreach (Brizzel item in doorBrizzel)
        {
            item.ToggleDeadly(false);
        }
        foreach (EnemySpawner item in otherSpawners)
        {
            // Only spawners that have not spawned are hidden; ResetEvent reactivates every one of
            // them.
            if(!item.hasSpawned) item.gameObject.SetActive(false);
        }
    }


    

    private void OnTriggerEnter2D(Collider2D coll)
    {
        // Only the player's own GameObject starts the event; other colliders are ignored.
        if (eventIsStarted || PlayerMovement.me.gameObject != coll.gameObject) return;

        StartEvent();


    }

    private void OnEnable()
    {
        PlayerCharacter.OnPlayerDeath += ResetEvent;

    }


    private void OnDisable()
    {

        PlayerCharacter.OnPlayerDeath -= ResetEvent;
    }
}
