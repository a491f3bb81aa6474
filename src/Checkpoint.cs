/*
 * Entering its trigger, or a direct ReachedCheckpoint call, sets the level respawn point one unit
 * above the checkpoint and raises OnCheckpointReached.
 */
using UnityEngine;

public class Checkpoint : MonoBehaviour
{
    public delegate void CheckpointReachedAction();
    public event CheckpointReachedAction OnCheckpointReached;

    void OnTriggerEnter2D(Collider2D coll)
    {
        if (coll.gameObject != PlayerMovement.me.gameObject) return;

        ReachedCheckpoint();
    }

    public void ReachedCheckpoint()
    {
        LevelController.me.SetRespawnPosition(transform.position + Vector3.up);

        if (OnCheckpointReached != null) OnCheckpointReached();
    }
}
