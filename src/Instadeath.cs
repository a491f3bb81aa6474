/*
 * Kills the player when its non-trigger collider enters once the level has started; a
 * Box_Companion that enters is reset instead.
 */
using UnityEngine;

public class Instadeath : MonoBehaviour
{

	private void OnTriggerEnter2D(Collider2D coll)
	{
		if (coll.isTrigger || LevelController.me == null || !LevelController.me.levelIsStarted)
		{
			return;
		}
	
		if (PlayerCharacter.me.gameObject == coll.gameObject)
		{
			PlayerCharacter.me.Kill();
		}
		else
		{
			Box_Companion bc = coll.gameObject.GetComponent<Box_Companion>();
			if (bc != null)
			{
				bc.Reset();
			}
		}
	}
}
