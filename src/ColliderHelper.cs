/*
 * Lets a collider's object report which Character it belongs to, through the myChar reference set
 * on the component; Start and Update do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColliderHelper : MonoBehaviour
{
    public Character myChar;

    #region Methods - Monobehaviors -------------------------------------
    private void Start()
    {
    }

    private void Update()
    {
    }
    #endregion

    #region Methods - Get ------------------------------------------------
    public Character GetCharacter()
    {
        return myChar;
    }
    #endregion
}
