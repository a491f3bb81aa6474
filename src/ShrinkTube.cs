/*
 * Subscribes to the static PlayerShrinker.OnGrow only while the shrunk player's non-trigger
 * collider is inside this trigger, so growing there kills the player; trigger entry and exit drive
 * the subscription.
 */
using UnityEngine;

public class ShrinkTube : MonoBehaviour
{
    bool playerIsInside;

    void Awake()
    {
        TogglePlayerInside(false, init: true);
    }

    public void TogglePlayerInside(bool _inside, bool init = false)
    {
        // Skipping repeat calls keeps at most one handler subscribed; init bypasses this because
        // the field already starts false.
        if (_inside == playerIsInside && !init)
            return;

        playerIsInside = _inside;

        if (playerIsInside)
            PlayerShrinker.OnGrow += KillPlayerIfGrowingInside;
        else
            PlayerShrinker.OnGrow -= KillPlayerIfGrowingInside;
    }

    void OnDisable()
    {
        PlayerShrinker.OnGrow -= KillPlayerIfGrowingInside;
    }

    void KillPlayerIfGrowingInside()
    {
        PlayerCharacter.me.Kill(false);
    }

    void OnTriggerEnter2D(Collider2D collider)
    {
        // Entering is counted only if the player is already shrunk.
        if (playerIsInside || collider.isTrigger || collider.gameObject != PlayerMovement.me.gameObject || !PlayerShrinker.me.isShrunk)
            return;

        TogglePlayerInside(true);
    }

    void OnTriggerExit2D(Collider2D collider)
    {
        if (!playerIsInside || collider.isTrigger || collider.gameObject != PlayerMovement.me.gameObject)
            return;

        TogglePlayerInside(false);
    }
}
