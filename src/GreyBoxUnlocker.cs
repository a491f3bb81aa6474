/*
 * A block that a Shot hit switches to its active model; it plays a sound and, three seconds later,
 * unlocks blockType through UnlockController. At every level start it reads whether that type is
 * already unlocked and shows the matching model with the sound off.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GreyBoxUnlocker : MonoBehaviour
{
    public UnlockBlockType blockType;

    public GameObject activeGO;
    public GameObject inactiveGO;
    public GameObject sound;

    private bool isActive;

    private void SetModel(bool _active)
    {
        isActive = _active;

        activeGO.SetActive(isActive);
        inactiveGO.SetActive(!isActive);
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        // Once active, further hits do not start a second unlock.
        if (isActive) return;
        if (collision.collider.gameObject.GetComponent<Shot>() == null) return;

        SetModel(true);
        StartCoroutine(ActualUnlock());
    }

    /// <summary>
    /// Runs as a coroutine on this component, so deactivating the object during the wait stops it
    /// before Unlock.
    /// </summary>
    private IEnumerator ActualUnlock()
    {
        sound.SetActive(true);
        yield return new WaitForSeconds(3f);
        UnlockController.me.Unlock(blockType, true);
    }

    private void Initialize()
    {
        isActive = UnlockController.me.HasUnlocked(blockType);
        SetModel(isActive);
        sound.SetActive(false);
    }

    private void OnEnable()
    {
        LevelController.OnStartLevel += Initialize;
    }
    private void OnDisable()
    {
        LevelController.OnStartLevel -= Initialize;
    }
}
