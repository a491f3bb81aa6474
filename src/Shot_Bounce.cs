/*
 * Makes a shot that bounces a limited number of times, turning to face its new velocity after each
 * bounce and exploding at the limit or on any character hit.
 */
using UnityEngine;
using UnityEngine.UI;

public class Shot_Bounce : Shot 
{
    public int nBounces = 3;

    // Fields
    private int nCurrentBounces;

    // Methods
    //
    // Public Methods
    //
    public override void MyOnCollisionEnter2D(GameObject other, bool hitCharacter, bool hitShot)
    {
        // Trace with nBounces 3: wall hits raise the count to 1, 2 and 3, and the fourth wall hit
        // explodes. A character hit explodes at any count. Hits against shots never explode the
        // shot unless a character was also hit.
        if ((((this.nCurrentBounces == this.nBounces) && (!hitShot)) || (hitCharacter)))
        {
            this.Explode();
        }
        else
        {
            if (!hitShot)
            {
                this.nCurrentBounces++;
            }
            // The shot's up axis is turned to match the velocity after the bounce, so it faces the
            // way it now travels.
            this.transform.up = this.rig.velocity;
        }
    }

    public override void MyReset()
    {
        // The count must return to zero on reset, or a reused shot would start with its old
        // bounces.
        this.nCurrentBounces = 0;
    }
}
