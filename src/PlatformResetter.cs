/*
 * When the player leaves this trigger, the linked moving platform is reset.
 */
using UnityEngine;

public class PlatformResetter : MonoBehaviour
{
    public MovingPlatform platform;

    void OnTriggerExit2D(Collider2D coll)
    {
        if (coll.gameObject != PlayerMovement.me.gameObject)
        {
            return;
        }
        platform.Reset();
    }
}
