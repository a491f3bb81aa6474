/*
 * Holds an enemy's movement and shooting for a randomly varied time each time it leaves a
 * waypoint. Sleep is driven by Enemy_Base.OnWaypointLeft and sets the wait flags on both
 * components. FixedUpdate clears the flags once the wake-up time has passed.
 */
using UnityEngine;

public class Enemy_Sleeper : MonoBehaviour
{
    // external
    public Enemy_Base enemyBase;
    public Enemy_Shooter enemyShooter;
    public float sleepDuration = 1f;
    public float randomDuration;

    // logic
    bool isSleeping = false;
    float wakeUpTime = 0f;

    void Sleep()
    {
        isSleeping = true;
        // Example: sleepDuration 1 and randomDuration 0.3 give a sleep of 0.7 to 1.3 seconds.
        wakeUpTime = Time.time + sleepDuration + Random.Range(-randomDuration, randomDuration);

        enemyBase.ToggleWaitForExternalAction(true);

        if(enemyShooter != null)
        {
            enemyShooter.ToggleWaitForExternalAction(true);
        }
    }

    public void Deactivate()
    {
        if(isSleeping)
        {
            WakeUp();
        }

        // Wakes the enemy first so no wait flag stays set after the handler is removed.
        enemyBase.OnWaypointLeft -= Sleep;
    }

    void WakeUp()
    {
        isSleeping = false;

        enemyBase.ToggleWaitForExternalAction(false);

        if (enemyShooter != null)
        {
            enemyShooter.ToggleWaitForExternalAction(false);
        }
    }

    void FixedUpdate()
    {
        if(isSleeping)
        {
            if(Time.time > wakeUpTime)
            {
                WakeUp();
            }
        }
    }

    void OnEnable()
    {
        enemyBase.OnWaypointLeft += Sleep;
    }

    void OnDisable()
    {
        enemyBase.OnWaypointLeft -= Sleep;
    }
}
