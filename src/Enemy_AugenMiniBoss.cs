/*
 * Adapts the caster enemy into a mini-boss that reacts to its attack-pattern callbacks. When a
 * pattern is launched, an eye matching it lights up. All eyes turn off when any pattern ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class Enemy_AugenMiniBoss : Enemy_Caster
{
    public GameObject Eye_Red;
    public GameObject Eye_Green;
    public GameObject Eye_Blue;

    private int nBrokenFloors = 0;

    public override void WayPointLeft(int id)
    {
        Debug.Log("Left WP:" + id);
    }

    public override void AttackPatternStarted( EnemyAttackPattern pattern)
    {
    }
    
    public override void AttackPatternLaunched(EnemyAttackPattern pattern)
    {
        // Patterns 0, 1 and 3 light the red eye and pattern 2 the blue one. Green is only ever
        // switched off here.
        if (pattern.idx == 0 || pattern.idx == 3 || pattern.idx == 1)
            Eye_Red.SetActive(true);
        if (pattern.idx == 2)
            Eye_Blue.SetActive(true);
        if(pattern.idx==1)
        {
            // Each launch of pattern 1 counts one broken floor and passes the running total on as
            // the level's event step, so the first launch sends 1 and the second sends 2.
            nBrokenFloors++;
            LevelController.me.SetEventStep(nBrokenFloors);
            CameraEffects.me.StartGameEffect(true);
        }
    }

    public override void AttackPatternEnded(EnemyAttackPattern pattern)
    {
        Eye_Red.SetActive(false);
        Eye_Blue.SetActive(false);
        Eye_Green.SetActive(false);
    }

    private IEnumerator AttackFront()
    {
        yield return new WaitForSeconds(2f);
        animator.Play("Shoot", 0);
        yield return new WaitForSeconds(1.5f);
    }
}
