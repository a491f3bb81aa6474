/*
 * Fires pooled projectiles toward the screen point given by the fire input axes. Awake registers
 * pools for every shot prefab and picks the prefab that matches the collected ShotUpgrade count.
 * Fire checks that shooting is on and nothing is frozen, aims from the player's screen position,
 * and flips the player to face the shot. The vertical part of the direction chooses both the
 * attack animation and the spawn point. On mobile, a zero input position counts as a bad firing,
 * and repeated ones show a performance message.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerShooter : MonoBehaviour
{
	public static PlayerShooter me;
	
	private bool hasLaserPistol;

	public List<GameObject> shotSpawnPositions;

	private int shotLevel;
	private int shotIndex;
	public List<GameObject> shotPrefabs;

	public ObjectPooler objectPooler;
	
	private int nBadFirings;
	private bool hasShownError;
	
	public MT_PlayerShooterError shotErrorMessage;
	
	private void Awake ()
	{
		if (me != null) return;
		me = this;
		
		// Create missing projectile pools
		foreach (GameObject shot in this.shotPrefabs)
		{
			this.objectPooler.AddPooledObject (shot, 20);
			
			this.objectPooler.AddPooledObjects (shot.GetComponent <Shot>(), 20);
		}

		this.SetShotUpgradeLevel ();
	}
	
	public void SetShotUpgradeLevel ()
	{
		this.shotLevel = (PlayerCollectables.me != null) ? PlayerCollectables.me.GetNCollectables (CollectableType.ShotUpgrade) : 0;
		// shotLevel indexes shotPrefabs directly, so the ShotUpgrade count must stay below the
		// number of prefabs.
		this.shotIndex = this.objectPooler.GetIndex (this.shotPrefabs[this.shotLevel]);
	}
	
	public void ToggleShooting (bool _on)
	{
		this.hasLaserPistol = _on;
	}
	
	public void Fire (int retry = 0)
	{
		if (!this.hasLaserPistol || TimeFreezer.me.isFrozen || PlayerMovement.me.isFrozen) return;
		
		// The inputs are multiplied by the screen size, so they are screen fractions turned into
		// pixels.
		float pos_X = InputControl.me.GetFloat (ButtonName.Fire_X, false) * Screen.width;
		float pos_Y = InputControl.me.GetFloat (ButtonName.Fire_Y, false) * Screen.height;
		
		// On mobile a (0,0) reading counts as invalid: it is read again up to three more times,
		// then one bad firing is counted, and the tenth one shows shotErrorMessage once unless
		// potato mode is on.
		if (SV.isMobile && pos_X == 0 && pos_Y == 0)
		{
			if (retry < 3)
			{
				this.Fire (retry + 1);
			}
			else
			{
				if (!this.hasShownError && !SV.potatoMode)
				{
					this.nBadFirings ++;
					
					if (this.nBadFirings >= 10)
					{
						this.hasShownError = true;
						this.shotErrorMessage.ShowMessage ();
					}
				}
				
			}
			
			return;
		}
		
		Vector2 screenPosition = Camera.main.WorldToScreenPoint (transform.position);
        Vector2 pos = new Vector2 (pos_X - screenPosition.x, pos_Y - screenPosition.y);
		
		// Keeps a zero vector from being normalized when the target sits exactly on the player;
		// the shot then goes right.
		if (pos == Vector2.zero) pos = Vector2.right;
		Vector2 posN = pos.normalized;
		
		
		// turn player around
		if ((posN.x < 0 && PlayerMovement.me.facingRight) || (posN.x >= 0 && !PlayerMovement.me.facingRight))
			PlayerMovement.me.Flip (posN.x > 0);
		
		
		// Get a random bullet from the pool.
		GameObject pooledObject = this.objectPooler.GetPooledObject (this.shotIndex);
		
		// The spawn point comes from the animation choice, so shotSpawnPositions needs seven
		// entries ordered top to bottom; with no animator the index stays 0.
		int index = this.PlayShootAnimation (posN);
		pooledObject.transform.position = shotSpawnPositions[index].transform.position;
		pooledObject.GetComponent <Shot>().Initialize (posN);
		
	}
	
	private int PlayShootAnimation (Vector2 dir)
	{
		int index = 0;
		
		if (PlayerMovement.me.animator != null)
		{
			// dir is normalized, so y is the sine of the aim angle; for example, y = 0.7 (about 44
			// degrees up) falls in (0.6, 0.9] and picks Attack_Up_Harshly with index 1.
			float normalizedAngle = dir.y;
			string animationName = "Attack_Normal";
			
			if (normalizedAngle > .9f)
			{
				animationName = "Attack_Up_Full";
				index = 0;
			}
			else if (normalizedAngle > .6)
			{
				animationName = "Attack_Up_Harshly";
				index = 1;
			}
			else if (normalizedAngle > .2)
			{
				animationName = "Attack_Up_Slightly";
				index = 2;
			}
			else if (normalizedAngle > -.2)
			{
				animationName = "Attack_Normal";
				index = 3;
			}
			else if (normalizedAngle > -.6)
			{
				animationName = "Attack_Down_Slightly";
				index = 4;
			}
			else if (normalizedAngle > -.9)
			{
				animationName = "Attack_Down_Harshly";
				index = 5;
			}
			else
			{
				animationName = "Attack_Down_Full";
				index = 6;
			}
			PlayerMovement.me.animator.Play(animationName, 0);
		}
		
		return index;
	}
}
