/*
 * A caster that does nothing on leaving a waypoint.
 */
using UnityEngine;

public class Enemy_OozeSimple : Enemy_Caster
{
    public override void WayPointLeft(int id)
    {
        
    }
}
