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
        bool flag = true;
        
        if ((this.systemToShow == SystemToShow.Mobile) && (SV.isMobile == false))
        {
            flag = false;
        }
        else
        {
            if ((this.systemToShow == SystemToShow.Standalone) && (SV.isMobile == true))
            {
                flag = false;
            }
            else
            {
                if (this.systemToShow == SystemToShow.None)
                {
                    flag = false;
                }
            }
        }
        if (flag == false)
        {
            base.gameObject.SetActive(false);
        }
    }
}
