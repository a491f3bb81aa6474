/*
 * Switches a group of enemies and cannons on only while the player is inside this trigger, and off
 * at start and whenever the player leaves it.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemyArea : MonoBehaviour
{
	public List<Enemy_Base> enemies;
    public List<Canon> canons;

    void Start()
    {
        ToggleEnemiesActive(false);
    }

    void OnTriggerEnter2D(Collider2D coll)
    {
        if (coll.gameObject != PlayerMovement.me.gameObject) return;

        ToggleEnemiesActive(true);
    }

    void OnTriggerExit2D(Collider2D coll)
    {
        if (coll.gameObject != PlayerMovement.me.gameObject) return;

        ToggleEnemiesActive(false);
    }

    /// <summary>
    /// Null entries are removed in place, and i-- stops the next entry from being skipped. Once
    /// both lists are empty, the area disables its own GameObject.
    /// </summary>
    void ToggleEnemiesActive(bool _active)
    {
        for (int i = 0; i < enemies.Count; i++)
        {
            if (enemies[i] == null)
            {
                enemies.RemoveAt(i);
                i--;
                continue;
            }

            enemies[i].ToggleActive(_active);
        }

        for (int i = 0; i < canons.Count; i++)
        {

            if (canons[i] == null)
            {
                canons.RemoveAt(i);
                i--;
                continue;
            }

            canons[i].ToggleActiveExternal(_active);
        }

        if(enemies.Count == 0 && canons.Count == 0)
        {
            this.gameObject.SetActive(false);
        }
    }
}
