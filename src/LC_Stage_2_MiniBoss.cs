/*
 * Runs a mini-boss arena whose floor breaks in stages. Starting the boss spawn closes both doors,
 * and event steps 1, 2 and 3 each swap one normal floor for its broken version. Floors are
 * restored at level start, at fight start and on fight reset. Winning opens both doors, and player
 * death reopens only the entrance.
 */
using UnityEngine;
using System.Collections.Generic;
public class LC_Stage_2_MiniBoss : LevelController
{
    public Door door_entrance;
    public Door door_exit;
    public EnemySpawner bossSpawnEvent;

    public List<GameObject> floorsNormal;
    public List<GameObject> floorsBroken;

    public override void MyAwake()
    {

    }

    public override void MyStart()
    {
        ResetFloors();
    }

    /// <summary>
    /// Each broken floor at index i stands in for the normal floor at the same index.
    /// </summary>
    void ResetFloors()
    {
        foreach (GameObject floor in floorsBroken)
        {
            floor.SetActive(false);
        }
        foreach (GameObject floor in floorsNormal)
        {
            floor.SetActive(true);
        }
    }

    void StartEvent()
    {
        door_entrance.CloseDoor();
        door_exit.CloseDoor();

    }

    void ResetEvent()
    {
        door_entrance.OpenDoor();
        door_exit.CloseDoor();

    }

    public override void StartBossFight(EnemyCharacter bossChar)
    {
        ResetFloors();
    }



    public override void ResetBossFight(EnemyCharacter bossChar)
    {
        ResetFloors();

    }


    public override void SetEventStep(int id)
    {
        Debug.Log("SetEvent Step!" + id);
        // Step 1 breaks floor 2, step 2 breaks floor 0 and step 3 breaks floor 1, so both lists
        // need at least three entries. Any other id changes nothing.
        if (id == 1)
        {
            floorsBroken[2].SetActive(true);
            floorsNormal[2].SetActive(false);

        }
        if (id == 2)
        {
            floorsBroken[0].SetActive(true);
            floorsNormal[0].SetActive(false);

        }
        if (id == 3)
        {
            floorsBroken[1].SetActive(true);
            floorsNormal[1].SetActive(false);

        }
    }

    public override void WinBossFight(EnemyCharacter bossChar)
    {
        door_entrance.OpenDoor();
        door_exit.OpenDoor();

    }

    private void OnEnable()
    {
        bossSpawnEvent.OnStartSpawn += StartEvent;
        PlayerCharacter.OnPlayerDeath += ResetEvent;

    }


    private void OnDisable()
    {

        bossSpawnEvent.OnStartSpawn -= StartEvent;
        PlayerCharacter.OnPlayerDeath -= ResetEvent;
    }
}
