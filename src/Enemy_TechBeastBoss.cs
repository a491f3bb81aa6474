/*
 * A two-phase boss caster. When its HP ratio falls below switchPhaseHP, it switches once to phase
 * two: objects are swapped, the camera effect plays, and the pooled phase-two patterns replace the
 * current ones. After that it moves faster and makes one attack per waypoint. Its minigun rotator
 * spins during patterns whose idx is 2 or 3.
 */
using UnityEngine;
using System.Collections.Generic;

using System.Collections;

public class Enemy_TechBeastBoss : Enemy_Caster
{
    // external
    
    public Rotator miniGunRotator;
    public Animator addAnimator;

    public List<GameObject> deactivateInPhase2;
    public List<GameObject> activateInPhase2;

    public List<EnemyAttackPattern> patternsP1;
    public List<EnemyAttackPattern> patternsP2;

    public float switchPhaseHP = 0.5f;
    bool hasSwitchedPhase = false;

    public override void MyUpdate()
    {
        // hasSwitchedPhase makes sure the phase switch starts only once.
        if(myChar.hp/myChar.GetMaxHP() < switchPhaseHP && !hasSwitchedPhase)
        {
            hasSwitchedPhase = true;
            StartCoroutine(SwitchPhase());
        }
    }

    IEnumerator SwitchPhase()
    {
        Debug.Log("SwitchPhase!");
        foreach(GameObject g in activateInPhase2)
        {
            g.SetActive(true);
        }

        CameraEffects.me.StartGameEffect(true);

        // The new patterns take effect from the next waypoint reached; attack sequences already
        // running keep their own lists.
        SwitchAttackPatterns(ObjectPooler.globalPooler.AddPooledObjects(patternsP2));

        yield return new WaitForSeconds(1.5f);

        foreach (GameObject g in deactivateInPhase2)
        {
            g.SetActive(false);
        }

        // shake CAM
        for (int i =0; i < 3; i++)
        {
            CameraEffects.me.StartGameEffect(false);
            CameraEffects.me.StartGameEffect(true);
            yield return new WaitForSeconds(0.3f);
        }

        addAnimator.Play("Despawn", 0);
        // Speed and attack count change only after the 1.5 s swap and three 0.3 s shakes, about
        // 2.4 seconds in.
        speed = 4f;
        nAttacksAtWP = 1;
    }

    public override void AttackPatternLaunched(EnemyAttackPattern pattern)
    {
        if(pattern.idx == 2 || pattern.idx == 3)
        {
            miniGunRotator.Rotate(true);
        }
    }

    public override void AttackPatternEnded(EnemyAttackPattern pattern)
    {
        if (pattern.idx == 2 || pattern.idx == 3)
        {
            miniGunRotator.Rotate(false);
        }
    }
}
