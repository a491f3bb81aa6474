/*
 * Holds a first-instance static reference and two fixed status properties, AllOkay always true and
 * Initialized always false.
 */
using UnityEngine;
using UnityEngine.UI;

public class SteamHandler : MonoBehaviour 
{
    // Fields
    public static SteamHandler me;

    // Properties
    public static bool AllOkay
    {
        get { return true; }
    }

    public static bool Initialized
    {
        get { return false; }
    }
    
    // Methods
    //
    // Private Methods
    //
    private void Awake()
    {
        // Only the first instance is stored, and later ones leave me unchanged.
        if (!me)
        {
            me = this;
        }
    }
}
