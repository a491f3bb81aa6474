// Stand-in for the Rewired input asset (Rewired.ComponentControls.TouchButton): an on-screen button control.
// The host presses it by calling the method the scene would wire to it, while it is interactable.
using UnityEngine;

namespace Rewired.ComponentControls
{
    public class TouchButton : MonoBehaviour
    {
        public bool interactable = true;
    }
}
