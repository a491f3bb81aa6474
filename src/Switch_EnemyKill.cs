/*
 * A switch driven by enemy spawners. Its state flips each time all listed spawners report their
 * enemies defeated. It can optionally flip once when a spawner first starts spawning, and it
 * re-arms that start toggle on player death.
 */
using UnityEngine;
using System.Collections.Generic;

public class Switch_EnemyKill : Switch 
{
    public List<EnemySpawner> spawners;
    private bool myResetOnPlayerDeath = false;

    // If enabled the switch will be toggled when the first spawner starts spawning
    public bool toggleOnStartSpawn = false;

    private bool isStarted = false;

    public override void MyOnEnable()
    {
        foreach (var item in spawners)
        {
            item.OnAllEnemiesDefeated += new EnemySpawner.AllDefeatedAction(CheckIfAllDefeated);

            // Any single spawner that resets on player death is enough to subscribe Reset. The
            // flag is built up here on enable.
            myResetOnPlayerDeath |= item.resetOnPlayerDeath;
        }
        if (myResetOnPlayerDeath)
        {
            PlayerCharacter.OnPlayerDeath += Reset;
        }
        if (toggleOnStartSpawn)
        {
            foreach (EnemySpawner item in spawners)
            {
                item.OnStartSpawn += new EnemySpawner.StartSpawnEventAction(DoStartSpawn);
            }
        }
    }

    public override void MyOnDisable()
    {
        foreach (var item in spawners)
        {
            item.OnAllEnemiesDefeated -= CheckIfAllDefeated;
        }
        if (myResetOnPlayerDeath)
        {
            PlayerCharacter.OnPlayerDeath -= Reset;
        }
        if (toggleOnStartSpawn)
        {
            foreach (EnemySpawner item in spawners)
            {
                item.OnStartSpawn -= new EnemySpawner.StartSpawnEventAction(DoStartSpawn);
            }
        }
    }

    void Reset()
    {
        isStarted = false;
    }

    /// <summary>
    /// isStarted makes only the first start-spawn event toggle, until Reset clears it.
    /// </summary>
    void DoStartSpawn()
    {
        if (isStarted)
            return;
        isStarted = true;
        // The state is flipped rather than set, so a second trigger returns the switch to its
        // previous state.
        ToggleActive(!isActive);
    }

    /// <summary>
    /// Checks if all spawners no longer have defeatable enemies left.
    /// If so, the switch is toggled
    /// </summary>
	void CheckIfAllDefeated()
	{
		bool allDefeated = true;
		// The loop ANDs each spawner's flag and stops at the first false. An empty list leaves
		// allDefeated true.
		for (int i = 0; allDefeated && i < spawners.Count; allDefeated &= spawners[i].hasAllEnemiesDefeated, i++) {}

        if (allDefeated)
        {
            ToggleActive(!isActive);
        }
	}
}
