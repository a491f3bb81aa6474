/*
 * Unlocks a dark map area when the player enters its trigger after the level starts, saving it
 * under the scene type and hiding the overlay.
 */
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DarkMapArea : MonoBehaviour
{
    private bool isUnlocked;
    public int id = -1;

    public GameObject model;

    void OnTriggerEnter2D(Collider2D coll)
    {
        if (isUnlocked) { return; }
        // Areas left at the default id of -1 never unlock.
        if (id < 0) { return; }
        if (coll.gameObject != PlayerMovement.me.gameObject) { return; }
        if (PlayerSaveHandler.me == null) { return; }
        if(LevelController.me == null) { return; }
        if(!LevelController.me.levelIsStarted) { return; }
        PlayerSaveHandler.me.UnlockMapArea(LevelController.me.sceneType, id);
        ToggleActive(false, true);
    }

    public void ToggleActive(bool _on, bool _unlock = false)
    {
        if (_unlock) { isUnlocked = true; }
        // Once unlocked, the model stays hidden even when asked to show.
        model.SetActive(_on && !isUnlocked);
    }
}
