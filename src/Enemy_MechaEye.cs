/*
 * A caster whose waypoint-left and pattern-launched hooks do nothing.
 */
using UnityEngine;


public class Enemy_MechaEye : Enemy_Caster
{
    // external
    public GameObject Eye_Effect;

    public override void WayPointLeft(int id)
    {

    }

    public override void AttackPatternLaunched(EnemyAttackPattern pattern)
    {

    }
}
