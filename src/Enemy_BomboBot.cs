/*
 * A caster that mirrors itself horizontally each time an attack pattern ends and does nothing on
 * leaving a waypoint.
 */
using UnityEngine;

public class Enemy_BomboBot : Enemy_Caster
{
    public override void WayPointLeft(int id)
    {
        
    }

    public override void AttackPatternEnded(EnemyAttackPattern pattern)
    {
        Vector3 scale = transform.localScale;
        scale.x *= -1;
        transform.localScale = scale;
    }
}
