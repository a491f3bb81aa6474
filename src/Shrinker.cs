/*
 * Switches the player's shrink state when the player's non-trigger collider enters. This happens
 * at most once per second, and only while shrinking is allowed.
 */
using UnityEngine;

public class Shrinker : MonoBehaviour 
{
    private float nextShrinkTime;

	void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.isTrigger)
            return;
        if (collider.gameObject != PlayerMovement.me.gameObject)
            return;
        if (Time.time < nextShrinkTime)
            return;
        if (!PlayerShrinker.me.canShrink)
            return;

        nextShrinkTime = Time.time + 1f;
        PlayerShrinker.me.SwitchShrinkState();

    }
}
