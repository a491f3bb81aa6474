/*
 * A worm boss caster that moves its model around from time to time. MyUpdate adds up alive time,
 * and each time that passes switchTime it schedules the next switch switchCD seconds later and
 * starts a coroutine. The coroutine hides the meshes, moves the model to one of the first three
 * positions, and shows the meshes again. A real death advances the level's event step, and any
 * death clears enemy shots.
 */
using UnityEngine;
using System.Collections.Generic;

using System.Collections;

public class Enemy_WormBoss_P1 : Enemy_Caster
{
    // external
    
    public Rotator miniGunRotator;
    public Animator addAnimator;

    public List<GameObject> deactivateInPhase2;
    public List<GameObject> activateInPhase2;

    public List<EnemyAttackPattern> patternsP1;
    public List<EnemyAttackPattern> patternsP2;

    public float switchPhaseHP = 0.5f;

    public float aliveTime;

    public float switchCD = 7f;
    public float switchTime = 20f;

    public List<GameObject> positions;

    public GameObject model;

    public List<GameObject> modelMeshes;

    public override void MyStart()
    {
        base.MyStart();

        // positions refers to the same list object as wayPoints, so entries added by Initialize's
        // child expansion also appear here.
        positions = wayPoints;
    }

    public override void MyUpdate()
    {
        aliveTime += Time.deltaTime;

        if(aliveTime > switchTime)
        {
            switchTime = aliveTime + switchCD;
            StartCoroutine(SwitchPos());
        }
    }

    IEnumerator SwitchPos()
    {
        // The integer Random.Range excludes 3, so only indices 0 to 2 are used, and positions
        // needs at least three entries.
        int rand = Random.Range(0, 3);

        foreach (GameObject g in modelMeshes)
        {
            g.SetActive(false);
        }

        yield return new WaitForSeconds(1f);

        model.transform.position = positions[rand].transform.position;
        model.transform.rotation = positions[rand].transform.rotation;
        model.SetActive(false);
        model.SetActive(true);

        yield return new WaitForSeconds(1f);

        foreach (GameObject g in modelMeshes)
        {
            g.SetActive(true);
        }

        yield return new WaitForSeconds(1f);
    }

    public override void MyDie(bool isReset)
    {
        if (!isReset)
        {
            LevelController.me.SetEventStep(1);
        }

        ShotKiller.me.KillAllEnemyShots();
    }
}
