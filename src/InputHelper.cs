using System.Collections.Generic;
using Rewired;
using UnityEngine;

/// <summary>
/// The state of one Rewired action (axis and/or button), read once per frame by InputControl
/// </summary>
public class InputHelper
{
    public List<string> rewiredNames { get; private set; }

    private bool isAxis;
    private bool isButton;

    private float floatValue;       // axis value, or 1 while the button is held
    private bool pressed;           // button went down this frame, until read with reset

    private bool hasCD;             // simulated press
    private float cdEndTime;

    #region Methods - Constructor ---------------------------------------
    public InputHelper(InputControl inputControl, bool isAxis, bool isButton, string actionName)
    {
        this.isAxis = isAxis;
        this.isButton = isButton;
        rewiredNames = new List<string> { actionName };
    }
    #endregion

    #region Methods - Update --------------------------------------------
    public void SetValue(Player player, bool doDefaultInput)
    {
        floatValue = 0f;
        pressed = false;

        if (doDefaultInput)
        {
            foreach (string name in rewiredNames)
            {
                if (isAxis)
                    floatValue += player.GetAxis(name);

                if (isButton && player.GetButton(name))
                {
                    floatValue = 1f;
                    pressed |= player.GetButtonDown(name);
                }
            }
        }

        // Combine with the simulated press
        if (hasCD)
        {
            floatValue = 1f;
            pressed = true;
        }
    }

    public void ResetCombinedButtonsIfNoCD()
    {
        if (hasCD && Time.unscaledTime >= cdEndTime)
            hasCD = false;
    }

    // Simulates a press for duration seconds (a negative duration: for one frame)
    public void SetCD(float duration)
    {
        hasCD = true;
        cdEndTime = Time.unscaledTime + duration;
    }
    #endregion

    #region Methods - Getters -------------------------------------------
    public bool GetBoolValue(bool resetPressedState)
    {
        bool result = pressed;
        if (resetPressedState)
            pressed = false;

        return result;
    }

    public float GetFloatValue(bool resetPressedState)
    {
        if (resetPressedState)
            pressed = false;

        return floatValue;
    }

    public bool IsPressed()
    {
        return floatValue != 0f;
    }
    #endregion
}
