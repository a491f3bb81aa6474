/*
 * Fires randomly chosen attack patterns on a cooldown timer in FixedUpdate. ActivateShooting,
 * called on level start or by Enemy_Caster, enables shooting only if patterns exist. Shooting
 * pauses while the level hasn't started, while the sibling Enemy_Base is inactive, or while an
 * external wait is set. Each shot resets the cooldown, optionally randomized, and runs its pattern
 * as a coroutine that spawns shots in waves across the spawn points.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Enemy_Shooter : MonoBehaviour
{
    // external
    public float shotCD = 2f;
    /// <summary>
    /// Counts down in FixedUpdate. Starting at 0 makes the first shot fire on the first eligible
    /// step.
    /// </summary>
    public float remainingShotCD = 0f;
    public float shotCDRandom = 0f;
    bool hasRandomShotCD;

    public bool shootAutomatically = true;

    // setup
    bool canShoot = false;
    bool hasAttacks = false;
    public List<EnemyAttackPattern> attacks;

    Enemy_Base enemyBase;

    void Awake()
    {
        enemyBase = GetComponent<Enemy_Base>();
        // Enemy_Caster also calls Initialize after it assigns its pooled patterns.
        Initialize();
    }

    public void Initialize()
    {
        hasRandomShotCD = shotCDRandom > 0;

        hasAttacks = attacks.Count > 0;
        // An empty list leaves hasAttacks false, so ActivateShooting never enables firing.
        if (!hasAttacks) return;

        attacks = ObjectPooler.globalPooler.AddPooledObjects(attacks);
    }

	void FixedUpdate()
    {
        if (waitForExternalAction) return;
        if (!canShoot) return;

        if (LevelController.me == null || !LevelController.me.levelIsStarted) return;

        if (enemyBase != null && !enemyBase.isActive) return;

		remainingShotCD -= Time.fixedDeltaTime;

        // With shootAutomatically off, the cooldown keeps falling below zero and Shoot must be
        // called from elsewhere.
        if(remainingShotCD <= 0 && shootAutomatically)
        {
            Shoot();
        }
    }

    bool waitForExternalAction = false;
    public void ToggleWaitForExternalAction(bool _waitForExternalAction)
    {
        waitForExternalAction = _waitForExternalAction;
    }

    public void ActivateShooting()
    {
        canShoot = hasAttacks;
    }

    public void Shoot()
    {
        // Example: shotCD 2 and shotCDRandom 0.5 give a next cooldown between 1.5 and 2.5 seconds.
        // The cooldown is reset even when there are no attacks.
        remainingShotCD = hasRandomShotCD ? shotCD + Random.Range(-shotCDRandom, shotCDRandom) : shotCD;

        if (!hasAttacks)
        {
            return;
        }
        
        int randAttackPatternIndex = Random.Range(0, attacks.Count);

        StartCoroutine(RunAttack(attacks[randAttackPatternIndex]));
    }

    IEnumerator RunAttack(EnemyAttackPattern pattern)
    {
        // Unlike Enemy_Caster's attack, death stops the pattern at once and calls no end hook.
        // enemyBase must be present, because its myChar is read here.
        if (enemyBase.myChar.isDead)
        {
            yield break;
        }
        
        if (pattern.animator != null && this.gameObject.activeInHierarchy)
        {
            pattern.animator.Play(pattern.animationName, 0);
        }
		
		yield return new WaitForSeconds(pattern.attackInitialDelay);

		// logic        
		int nwave = 0;

		for (int i = 0; i < pattern.nAttacks; i++)
		{
            if (enemyBase.myChar.isDead)
            {
                yield break;
            }

            if (i > 0 && i % pattern.shotSpawnPos.Count == 0)
            {
                yield return new WaitForSeconds(pattern.attackIntervalDuration);
            }

            // Uses the same wave indexing as Enemy_Caster: the index wraps back to 0 at the start
            // of each wave.
            int index = i > pattern.shotSpawnPos.Count - 1 ? i - pattern.shotSpawnPos.Count * nwave : i;

            GameObject shotGO = null;
            if (pattern.prefabIndex >= 0)
            {
                shotGO = ObjectPooler.globalPooler.GetPooledObject(pattern.prefabIndex);

                shotGO.transform.position = pattern.shotSpawnPos[index].transform.position;
                shotGO.transform.rotation = pattern.shotSpawnPos[index].transform.rotation;
            }
            else
            {
                if(Debug.isDebugBuild) Debug.Log("Warning: No using pooled object: " + pattern.shotPrefab.name + "!", gameObject);
                shotGO = Instantiate(pattern.shotPrefab, pattern.shotSpawnPos[index].transform.position, pattern.shotSpawnPos[index].transform.rotation);
            }

            // direction
            Shot shot = shotGO.GetComponent<Shot>();

            Vector2 dir = new Vector2();
            if (pattern.targetPlayer)
            {
                dir = ((PlayerMovement.me.gameObject.transform.position + Vector3.up) - pattern.shotSpawnPos[index].transform.position).normalized;
            }
            else
            {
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
	}



    void OnEnable()
    {
        // The handler is added only while enabled, so each level start re-enables shooting when
        // patterns exist.
        LevelController.OnStartLevel += ActivateShooting;
    }

    void OnDisable()
    {
        LevelController.OnStartLevel -= ActivateShooting;
    }

}
