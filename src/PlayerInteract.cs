/*
 * Holds the interactable object last assigned to the player through the static instance me;
 * Interact only reports whether one is currently set.
 */
using UnityEngine;

public class PlayerInteract : MonoBehaviour
{
    public static PlayerInteract me;
    private InteractableObject currentIO;

    #region standard
    private void Awake() {
        if (me != null)
            return;

        me = this;
    }
    #endregion

    public bool Interact() {   
        if (currentIO == null)
            return false;

        Debug.Log("Interacting");
        return true;
    }

    public void SetInteractableObject(InteractableObject _io) {
        currentIO = _io;
    }
}
