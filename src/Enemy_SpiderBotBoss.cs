/*
 * A boss caster that stores itself in a static instance, hides its tower model when initialized,
 * and holds movement until the tower appears. At each waypoint event it points the main animator
 * toward the next target waypoint through the h and v parameters.
 */
using UnityEngine;
using System.Collections.Generic;

using System.Collections;

public class Enemy_SpiderBotBoss : Enemy_Caster
{
    // external

    public static Enemy_SpiderBotBoss me;

    public GameObject towerModel;
    public Animator mainAnimator;

    public override void MyAwake()
    {
        me = this;

        base.MyAwake();
    }

    public override void MyInitialize()
    {
        towerModel.SetActive(false);
        // Movement is held for 1.6 seconds: the tower appears after 0.6 s, and the wait ends one
        // second later.
        ToggleWaitForExternalAction(true);
        StartCoroutine(ShowTower());
    }

    public override void MyDie(bool isReset)
    {
    }

    public override void AttackPatternStarted(EnemyAttackPattern pattern)
    {
    }

    public override void AttackPatternLaunched(EnemyAttackPattern pattern)
    {
    }

    public override void AttackPatternEnded(EnemyAttackPattern pattern)
    {
    }

    public override void MyWaypointReached(int id)
    {
        Vector3 dir = (transform.position - wayPoints[id].transform.position).normalized;

        mainAnimator.SetFloat("v", -dir.y);
        mainAnimator.SetFloat("h", -dir.x);
    }

    IEnumerator ShowTower()
    {
        yield return new WaitForSeconds(0.6f);

        towerModel.SetActive(true);

        yield return new WaitForSeconds(1f);

        ToggleWaitForExternalAction(false);
    }
}
