/*
 * Deactivates its GameObject at Start unless its SystemToShow value fits the build: Mobile shows
 * only on mobile builds, Standalone only on non-mobile builds, None never; any other value stays
 * shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShowOnSystem : MonoBehaviour 
{
    // Fields
    public SystemToShow systemToShow;

    // Methods
    //
    // Private Methods
    //
    private void Start()
    {
        bool show = true;
        
        if ((this.systemToShow == SystemToShow.Mobile) && (SV.isMobile == false))
        {
            show = false;
        }
        else
        {
            if ((this.systemToShow == SystemToShow.Standalone) && (SV.isMobile == true))
            {
                show = false;
            }
            else
            {
                if (this.systemToShow == SystemToShow.None)
                {
                    show = false;
                }
            }
        }
        if (show == false)
        {
            base.gameObject.SetActive(false);
        }
    }
}
