/*
 * A worm boss caster that, at the start of each attack pattern, sets its movement speed and spins
 * the virus rotator at a random rate and direction, with a faster fixed setup for pattern idx 1.
 */
using UnityEngine;


public class Enemy_WormBoss_P2 : Enemy_Caster
{
    // external
    public Rotator virusRotator;

    public override void AttackPatternStarted(EnemyAttackPattern pattern)
    {
        speed = 5f;

        virusRotator.speed = 15f;
        // Gives a rotation speed anywhere from -15 to 15, so the direction is random.
        virusRotator.speed *= Random.Range(-1f, 1f);
        virusRotator.Rotate(true);
        nAttacksAtWP = 1;

        if (pattern.idx == 1)
        {
            virusRotator.speed = 90f;
            speed = 10f;
            nAttacksAtWP = 1;
        }
    }

    public override void MyDie(bool isReset)
    {
        virusRotator.Rotate(false);
    }
}
