/*
 * Adds enemy behaviour to Character. Death tells the Enemy_Base component, plays an explosion or a
 * boss sequence and raises OnEnemyDeath, and damage shows a short indicator flash. When damage
 * lands during a time freeze, the flash waits for the unfreeze event, which a flag subscribes at
 * most once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyCharacter : Character
{
	public GameObject explosionPrefab;
	public GameObject damageIndicator;
	public GameObject bossKilledEffect;
	public GameObject bossExplodeEffect;

	public GameObject effectSpawnPos;

	public Enemy_Base myEnemy;

	public List<Animator> allAnimators;


	//Events
	//Death
	public delegate void EnemyDeathAction();
	public event EnemyDeathAction OnEnemyDeath;


	private bool doDamageIndicatorAfterTimeFreeze;

	//Setter
	public override void MyAwake()
	{
		isPlayer = false;
		// Only a nonzero crashDamage turns on contact damage.
		ToggleDamageOnCrash(crashDamage == 0 ? false : true);
		if (damageIndicator != null)
		{
			damageIndicator.SetActive(false);
		}

		myEnemy = GetComponent<Enemy_Base>();
	}

	public override void MyDie(bool isReset = false)
	{
		if (myEnemy != null)
		{
			myEnemy.Die(isReset);
		}

		// A reset death, as sent by a spawner reset, destroys the object with no effects and no
		// OnEnemyDeath.
		if (!isReset)
		{
			//Animations and Effects
			//Boss
			if (myEnemy != null && myEnemy.isBoss)
			{
				StartCoroutine(BossKilledEffect());
				// The boss path returns here because BossKilledEffect raises the event and
				// destroys the object itself after two seconds.
				return;
			}

			//normal
			else if (explosionPrefab != null)
			{
				GameObject explosion = null;

				if (effectSpawnPos == null)
				{
					explosion = Instantiate(explosionPrefab, transform.position, Quaternion.identity);
				}
				else
				{
					explosion = Instantiate(explosionPrefab, effectSpawnPos.transform.position, effectSpawnPos.transform.rotation);
				}
			
				if (LevelController.me != null)
				{
					explosion.transform.SetParent(LevelController.me.transform);
				}
			}

			//Events
			if (OnEnemyDeath != null)
			{
				OnEnemyDeath();
			}
		}

		//Destroy Object
		Destroy(gameObject);
	}

	//animations and effects
	//Boss
	private IEnumerator BossKilledEffect()
	{
		foreach (Animator a in allAnimators)
		{
			a.enabled = false;
		}

		myEnemy.ToggleWaitForExternalAction(true);
		Instantiate(bossKilledEffect, effectSpawnPos.transform.position, Quaternion.identity).transform.SetParent(transform);
		CameraEffects.me.ToggleFlashWhiteEffect(true);

		yield return new WaitForSeconds(2);

		if (OnEnemyDeath != null)
		{
			OnEnemyDeath();
		}

		Instantiate(bossExplodeEffect, effectSpawnPos.transform.position, Quaternion.identity);

		Destroy(gameObject);
	}

	//changing HP
	public override void MyChangeHP(float amount, bool force)
	{
		if (amount < 0 && damageIndicator != null)
		{
			if (!TimeFreezer.me.IsAnyFrozen())
			{
				DoDamageIndication();
			}
			else if (!doDamageIndicatorAfterTimeFreeze)
			{
				// The flag keeps repeated hits during one freeze from subscribing the flash more
				// than once.
				doDamageIndicatorAfterTimeFreeze = true;
				TimeFreezer.OnUnFreezeTime += DoDamageIndication;
			}
		}
	}

	private void DoDamageIndication()
	{
		TimeFreezer.OnUnFreezeTime -= DoDamageIndication;
		doDamageIndicatorAfterTimeFreeze = false;

		StartCoroutine(IndicateDamage());
	}
	//Damage Indicator
	private IEnumerator IndicateDamage()
	{
		damageIndicator.SetActive(true);
		yield return new WaitForSeconds(0.1f);
		damageIndicator.SetActive(false);

	}

	//unsubscribe action on disable
	private void OnDisable()
	{
		// Drops a pending subscription so the unfreeze event does not call into a disabled or
		// destroyed enemy.
		if (doDamageIndicatorAfterTimeFreeze)
		{
			TimeFreezer.OnUnFreezeTime -= DoDamageIndication;
		}
	}
}
