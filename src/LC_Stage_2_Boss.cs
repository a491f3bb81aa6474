/*
 * Stages a two-phase boss. When the phase-one spawner starts spawning, both doors close. Event
 * step 1 plays the swallow sequence: the small-hole animators stop, the main hole plays IdleFast,
 * and the worm appears. Then the screen fades, the phase-two models replace phase one, and the
 * phase-two boss spawns once the player is unfrozen. Winning runs the reverse fade back to the
 * phase-one models and opens both doors. Player death reopens only the entrance and restores the
 * phase-one models.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class LC_Stage_2_Boss : LevelController
{
    public Door door_entrance;
    public Door door_exit;
    public List<Brizzel> doorBrizzel;
    public GameObject otherBrizzelMainGO;
    private List<Brizzel> otherBrizzel;

    public GameObject ModelsP1;
    public GameObject ModelsP2;

    public List<Animator> smallHoles;
    public Animator mainHole;

    public MovingPlatform movingPlatform;

    public List<EnemySpawner> otherSpawners;
    public EnemySpawner P1_BossSpawner;
    public EnemySpawner P2_BossSpawner;
    public EnemySpawner P2_AddSpawner;

    public GameObject wormModel;


    public override void MyAwake()
    {
    }

    public override void MyStart()
    {
        wormModel.SetActive(false);
        SwitchUmgebung(false);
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
        SwitchUmgebung(false);

    }

    public override void StartBossFight(EnemyCharacter bossChar)
    {

    }

    public override void WinBossFight(EnemyCharacter bossChar)
    {
        StartCoroutine(OutOfWorm());
    }

    public override void SetEventStep(int id)
    {
        // The freeze is added for every id, but only id 1 starts a coroutine that removes it.
        PlayerMovement.me.AddFreeze(MovementFreeze.LevelEnd);
        if (id == 1)
        {
            StartCoroutine(IntoWorm());

        }
    }

    IEnumerator IntoWorm()
    {
        PlayerMovement.me.AddFreeze(MovementFreeze.LevelEnd);



        foreach (Animator item in smallHoles)
        {
            item.enabled = false;
        }
        mainHole.Play("IdleFast", 0);

        yield return new WaitForSeconds(2f);

        wormModel.SetActive(true);



        // Counted from the start, the worm appears at 2 s, the fade-out begins at 4.75 s, and the
        // models swap at 5.75 s while the screen is dark. The player is unfrozen and the boss
        // spawns at 6.75 s.
        yield return new WaitForSeconds(2.75f);
        ScreenFader.me.StartFading(true, 0.5f, true);

        yield return new WaitForSeconds(1f);

        SwitchUmgebung();
        wormModel.SetActive(false);
        ScreenFader.me.StartFading(false, 1, true);
        yield return new WaitForSeconds(1f);

        PlayerMovement.me.RemoveFreeze(MovementFreeze.LevelEnd);

        P2_BossSpawner.Spawn();


    }

    IEnumerator OutOfWorm()
    {
        PlayerMovement.me.AddFreeze(MovementFreeze.LevelEnd);


        // The two waits add up to 4 s before the fade-out. The models swap at 5 s, and the doors
        // open at 6 s.
        yield return new WaitForSeconds(3f);


        yield return new WaitForSeconds(1f);
        ScreenFader.me.StartFading(true, 1f, true);
        yield return new WaitForSeconds(1f);

        SwitchUmgebung(false);
        ScreenFader.me.StartFading(false, 1f, true);
        yield return new WaitForSeconds(1f);
        PlayerMovement.me.RemoveFreeze(MovementFreeze.LevelEnd);
        door_entrance.OpenDoor();
        door_exit.OpenDoor();

    }


    /// <summary>
    /// The default of true shows the phase-two (worm) models; false shows phase one.
    /// </summary>
    void SwitchUmgebung(bool intoworm = true)
    {
        ModelsP1.SetActive(!intoworm);
        ModelsP2.SetActive(intoworm);

    }


    private void OnEnable()
    {
        P1_BossSpawner.OnStartSpawn += StartEvent;
        PlayerCharacter.OnPlayerDeath += ResetEvent;

    }


    private void OnDisable()
    {

        P1_BossSpawner.OnStartSpawn -= StartEvent;
        PlayerCharacter.OnPlayerDeath -= ResetEvent;
    }
}
