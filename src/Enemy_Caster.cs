/*
 * Gives a waypoint-moving enemy attack patterns. At start the configured patterns are registered
 * with the global object pooler. Then either an attached Enemy_Shooter fires them on its own
 * timer, or, at each waypoint reached, nAttacksAtWP randomly picked patterns run one after
 * another. Each pattern spawns shots from its spawn points in waves and calls start, launched and
 * ended hooks that subclasses override.
 */
using UnityEngine;
using System.Collections.Generic;

using System.Collections;

public class Enemy_Caster : Enemy_Base
{
    // external
    public int nAttacksAtWP = 2;
    public float attackPauseDuration = 3f;

    // logic
    List<EnemyAttackPattern> myPatterns;
    public List<EnemyAttackPattern> allPatterns;
    bool isInitialized = false;

    // shooter
    bool useShooter = false;
    public Enemy_Shooter myShooter;

    public override void MyStart()
    {
        // Starts as an empty list so that GetActivePatterns returns a list even when setup stops
        // early.
        myPatterns = new List<EnemyAttackPattern>();

        // safety
        if (allPatterns.Count == 0)
        {
            Debug.Log("No AttackPatterns Set on Caster!");
            return;
        }

        isInitialized = true;

        // SETUP
        myPatterns = ObjectPooler.globalPooler.AddPooledObjects(allPatterns);

        // use shooter?
        useShooter = myShooter != null;

        if (useShooter)
        {
            // After one second the shooter's list is replaced by the pooled patterns, then it is
            // initialized and starts shooting.
            StartCoroutine(InitializeShooter());
        }
    }

    IEnumerator InitializeShooter()
    {
        yield return new WaitForSeconds(1f);

        myShooter.attacks = myPatterns;
        myShooter.Initialize();
        myShooter.ActivateShooting();
    }

    public override void WayPointLeft(int id)
    {

    }

    public override void WayPointReached(int id)
    {
        MyWaypointReached(id);

        // Waypoint attacks are skipped before setup, during the initial delay, and whenever a
        // shooter handles attacking. MyWaypointReached still runs in every case.
        if (!isInitialized) return;

        if (hasDelay) return;

        
        if (useShooter) return;

        // get attackpatterns
        List<EnemyAttackPattern> patternsAtWP = new List<EnemyAttackPattern>();

        for (int i = 0; i < nAttacksAtWP; i++)
        {
            patternsAtWP.Add(PickAttack(id));
        }

        // start shooting pattern
        StartCoroutine(RunAttacks(patternsAtWP));
    }

    public virtual void MyWaypointReached(int id)
    {

    }

    public List<EnemyAttackPattern> GetActivePatterns()
    {
        return myPatterns;
    }

    public void SwitchAttackPatterns(List<EnemyAttackPattern> newList)
    {
        myPatterns = newList;
    }

    /// <summary>
    /// Makes up to 100 random picks looking for a pattern not forbidden at this waypoint, then
    /// falls back to the first pattern even if it is forbidden. myPatterns must not be empty.
    /// </summary>
    EnemyAttackPattern PickAttack(int wpID)
    {
        for(int i = 0; i < 100; i++)
        {
            int rand = Random.Range(0, myPatterns.Count);
            if(myPatterns[rand].forbiddenWPs.Contains(wpID) == false)
            {
                return myPatterns[rand];
            }
        }

        return myPatterns[0];
    }

    IEnumerator RunAttacks(List<EnemyAttackPattern> enemyPatterns)
    {
        int i = 0;
        while (i < enemyPatterns.Count)
        {
            StartCoroutine(Attack(enemyPatterns[i]));

            // Waits for the pattern's estimated length before starting the next one. Example: an
            // initial delay of 0.5, 6 shots at 0.2 s each and a 3 s pause give 0.5 + 1.2 + 3 = 4.7
            // s. The attackIntervalDuration pauses between waves are not counted in this estimate.
            float duration = enemyPatterns[i].attackInitialDelay + enemyPatterns[i].nAttacks * enemyPatterns[i].shotIntervalDuration + attackPauseDuration;
            yield return new WaitForSeconds(duration);

            i++;
        }
    }

    IEnumerator Attack(EnemyAttackPattern pattern)
    {
        // If the character is dead, AttackPatternEnded still fires one frame later, so subclass
        // cleanup runs.
        if (myChar.isDead)
        {
            yield return new WaitForSeconds(Time.deltaTime);
            AttackPatternEnded(pattern);
            yield break;
        }

        AttackPatternStarted(pattern);

        // animation
        if (pattern.animator != null)
        {
            pattern.animator.Play(pattern.animationName, 0);
        }

        if (pattern.animators != null && pattern.animators.Count > 0)
        {
            if (this.gameObject.activeInHierarchy)
            {
                for (int i = 0; i < pattern.animators.Count; i++)
                {
                    // animationNames is indexed in step with animators, so it needs at least as
                    // many entries.
                    pattern.animators[i].Play(pattern.animationNames[i], 0);
                }
            }
        }

        yield return new WaitForSeconds(pattern.attackInitialDelay);

        AttackPatternLaunched(pattern);

        // logic
        int nwave = 0;

        // Shots cycle through the spawn points, and each full pass is a wave followed by
        // attackIntervalDuration. Example with 3 points and 7 attacks: i 0–2 use points 0–2, then
        // a pause; i 3–5 use points 0–2 (nwave 1), then a pause; i 6 uses point 0 (nwave 2).
        for (int i = 0; i < pattern.nAttacks; i++)
        {
            if (myChar.isDead)
            {
                // After death the loop keeps going without waiting, so it ends at once and the
                // ended hook still fires.
                continue;
            }

            if (i > 0 && i % pattern.shotSpawnPos.Count == 0)
            {
                yield return new WaitForSeconds(pattern.attackIntervalDuration);
            }

            int index = i > pattern.shotSpawnPos.Count - 1 ? i - pattern.shotSpawnPos.Count * nwave : i;

            GameObject shotGO = null;
            // A negative prefabIndex makes the shot be instantiated directly instead of taken from
            // the pool.
            if (pattern.prefabIndex >= 0)
            {
                shotGO = ObjectPooler.globalPooler.GetPooledObject(pattern.prefabIndex);

                shotGO.transform.position = pattern.shotSpawnPos[index].transform.position;
                shotGO.transform.rotation = pattern.shotSpawnPos[index].transform.rotation;
            }
            else
            {
                if(Debug.isDebugBuild) Debug.Log("Warning: Enemy " + gameObject.name + " not using pooled object: " + pattern.shotPrefab.name + "!", gameObject);
                shotGO = Instantiate(pattern.shotPrefab, pattern.shotSpawnPos[index].transform.position, pattern.shotSpawnPos[index].transform.rotation);
            }

            // direction
            Shot shot = shotGO.GetComponent<Shot>();

            Vector2 dir = new Vector2();
            if (pattern.targetPlayer)
            {
                // Aimed shots target a point one unit above the player's position.
                dir = ((PlayerMovement.me.gameObject.transform.position + Vector3.up) - pattern.shotSpawnPos[index].transform.position).normalized;
            }
            else
            {
                // Otherwise the shot travels along the spawn point's local up axis.
                dir = pattern.shotSpawnPos[index].transform.up;
            }

            shot.Initialize(dir, pattern.shotSpeed);

            yield return new WaitForSeconds(pattern.shotIntervalDuration);

            if ((i+1) % pattern.shotSpawnPos.Count == 0)
            {
                nwave++;
            }
        }

        yield return new WaitForSeconds(Time.deltaTime);

        AttackPatternEnded(pattern);
    }
    
    public virtual void AttackPatternStarted(EnemyAttackPattern pattern)
    {

    }

    public virtual void AttackPatternLaunched(EnemyAttackPattern pattern)
    {

    }

    public virtual void AttackPatternEnded(EnemyAttackPattern pattern)
    {

    }
}
