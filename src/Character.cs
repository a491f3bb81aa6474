/*
 * Tracks a character's health and runs its death. ChangeHP clamps health and marks death at zero.
 * It then calls Die at once or, while time is frozen, on the unfreeze event. Die calls the MyDie
 * hook, which subclasses override along with MyAwake, MyStart and MyChangeHP.
 */
using UnityEngine;

public class Character : MonoBehaviour
{
	
	public float hp = 5;

	public float disableGODelay = -1;

	protected float maxHP;

	public float crashDamage;

	public bool damageOnCrash
	{
		get;
		private set;
	}
	public bool isDead
	{
		get;
		protected set;
	}
	private bool indestructable = false;

	public bool isPlayer
	{
		get;
		protected set;
	}

	private bool isReset;

	//Setter
	public virtual void MyAwake()
	{

	}

	public virtual void MyStart()
	{

	}

	void Awake()
	{
		MyAwake();
	}

	void Start()
	{
		maxHP = hp;
		MyStart();
	}

	//getter
	public float GetMaxHP()
	{
		return maxHP;
	}

	//changing HP
	public void ChangeHP(float amount, bool force = false, bool _isReset = false)
	{
		// A dead character only changes with force and a non-negative amount, so reviving needs
		// force.
		if (isDead && (!force || amount < 0))
		{
			return;
		}

		//character cant take damage
		if (amount < 0 && indestructable && !force)
		{
			return;
		}

		//calculate new hp
		hp = Mathf.Clamp(hp + amount, 0, maxHP);
		// Health below 0.5 counts as zero: at 5 HP, a change of -4.6 leaves 0.4 and kills.
		if (hp < 0.5f)
		{
			hp = 0;
		}
		isDead = hp == 0;
		if (isDead)
		{
			isReset = _isReset;

			if (TimeFreezer.me.isFrozen)
			{
				TimeFreezer.OnUnFreezeTime += Die;
			}
			else
			{
				Die();
			}
		}

		MyChangeHP(amount, force);
	}

	public void Kill(bool _isReset = false)
	{
		if (isDead)
		{
			return;
		}
		// Force lets the kill pass indestructable.
		ChangeHP(-maxHP, true, _isReset);
	}

	public void RestoreFullHealth(bool force = false)
	{
		if (isDead && !force)
		{
			return;
		}
		ChangeHP(maxHP, force);
	}

	public virtual void MyChangeHP(float amount, bool force)
	{

	}

	//Death
	public void Die()
	{
		TimeFreezer.OnUnFreezeTime -= Die;
		ToggleDamageOnCrash(false);
		MyDie(isReset);
	}

	public virtual void MyDie(bool _isReset = false)
	{
		Destroy(gameObject);
	}

	//Special effects
	public void ToggleDamageOnCrash(bool _on)
	{
		damageOnCrash = _on;
	}
	public void ToggleIndestructable(bool _on)
	{
		indestructable = _on;
	}
	public float GetCrashDamage()
	{
		return crashDamage;
	}

}
