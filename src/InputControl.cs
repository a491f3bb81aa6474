/*
 * A central input singleton built on Rewired. Awake registers one InputHelper per ButtonName and
 * binds player 0. Each Update first has every helper read the player's state, then lets each
 * helper reset its combined buttons. Callers pause default input by adding reasons to a block
 * list, and input runs only while that list is empty. The class also drives joystick rumble, turns
 * ButtonName values into display names taken from the current bindings (with a cache), and expands
 * "@Button_N_@" tokens inside text into those names.
 */
using System.Collections.Generic;
using Rewired;
using UnityEngine;

public class InputControl : MonoBehaviour
{
    public static InputControl me;

    /// <summary>
    /// Holds the active blocking reasons, each stored only once; doDefaultInput is recomputed from
    /// whether this list is empty.
    /// </summary>
    private List<DefaultInputBlock> defaultInputBlocks;

    /// <summary>
    /// Caches the binding names found per button, written only by full (not onlyFirstName) lookups;
    /// ClearSavedButtons empties it so that names are looked up again.
    /// </summary>
    private Dictionary<ButtonName, List<string>> savedButtonNames;

    private bool doDefaultInput = true;

    public Dictionary<ButtonName, InputHelper> controls { get; private set; }
    public Player player { get; private set; }

    #region Methods - Awake() -------------------------------------------
    private void Awake()
    {
        // If 'me' is already assigned then stop
        if (me != null)
            return;

        // A second instance is not destroyed; its fields stay unset, so its Update returns early
        // because player is null.
        me = this;

        defaultInputBlocks = new List<DefaultInputBlock>();
        savedButtonNames = new Dictionary<ButtonName, List<string>>();

        // Create the input helpers
        controls = new Dictionary<ButtonName, InputHelper>();
        controls[ButtonName.Horizontal] = new InputHelper(this, true, false, "Horizontal");
        controls[ButtonName.Vertical] = new InputHelper(this, true, false, "Vertical");
        controls[ButtonName.Shrink] = new InputHelper(this, false, true, "Shrink");
        controls[ButtonName.Fire] = new InputHelper(this, false, true, "Fire");
        controls[ButtonName.Fire_X] = new InputHelper(this, true, false, "Fire_X");
        controls[ButtonName.Fire_Y] = new InputHelper(this, true, false, "Fire_Y");
        controls[ButtonName.Zoom] = new InputHelper(this, true, false, "Zoom");
        controls[ButtonName.ToggleMap] = new InputHelper(this, false, true, "ToggleMap");
        controls[ButtonName.Escape] = new InputHelper(this, false, true, "Escape");
        controls[ButtonName.Jump] = new InputHelper(this, false, true, "Jump");
        controls[ButtonName.TimeFreeze] = new InputHelper(this, false, true, "TimeFreeze");

        // Binds Rewired player 0 by default; SetPlayer can rebind it later.
        SetPlayer(0);
    }

    public void SetPlayer(int index)
    {
        player = ReInput.players.GetPlayer(index);
    }

    public Vector2 GetMousePosition()
    {
        return ReInput.controllers.Mouse.screenPosition;
    }
    #endregion

    public void BlockDefaultInput(DefaultInputBlock _reason, bool _on)
    {
        // Adding a reason twice, or removing one that is absent, changes nothing.
        if (_on && !defaultInputBlocks.Contains(_reason))
            defaultInputBlocks.Add(_reason);

        if (!_on && defaultInputBlocks.Contains(_reason))
            defaultInputBlocks.Remove(_reason);

        // Default input resumes only after every reason has been released.
        doDefaultInput = defaultInputBlocks.Count == 0;
    }

    #region Methods - Update() ------------------------------------------
    private void Update()
    {
        if (player == null)
            return;

        // Update all input helpers
        foreach (KeyValuePair<ButtonName, InputHelper> kvp in controls)
        {
            kvp.Value.SetValue(player, doDefaultInput);
        }

        // Update the combined buttons
        foreach (KeyValuePair<ButtonName, InputHelper> kvp in controls)
        {
            // This runs as a separate pass, so each reset happens after every helper has taken its
            // value for this frame.
            kvp.Value.ResetCombinedButtonsIfNoCD();
        }
    }
    #endregion

    #region Methods - Getters & Setters ---------------------------------
    public void SetPressed(ButtonName buttonName, float duration = -1f)
    {
        // Unknown buttons are logged and ignored here, while GetBool and GetFloat index controls
        // directly and throw KeyNotFoundException for a missing key.
        if (!controls.ContainsKey(buttonName))
        {
            Debug.Log("Can not set CD to key '" + buttonName + "': Key does not exist!");
            return;
        }

        controls[buttonName].SetCD(duration);
    }

    public bool GetBool(ButtonName buttonName, bool resetPressedState = false)
    {
        return controls[buttonName].GetBoolValue(resetPressedState);
    }

    public float GetFloat(ButtonName buttonName, bool resetPressedState = false)
    {
        return controls[buttonName].GetFloatValue(resetPressedState);
    }

    public bool IsPressed(ButtonName bn)
    {
        if (!controls.ContainsKey(bn))
            return false;

        return controls[bn].IsPressed();
    }

    public void Rumble(float speed, float duration, float offset = 0.2f, float maxVal = 1f)
    {
        // An offset above 1 would make (1 - offset) negative, so such calls do nothing.
        if (player == null || offset > 1f)
            return;

        // Example: offset 0.2 and speed 0.5 give 0.2 + 0.5 * 0.8 = 0.6; a speed of 0 still gives
        // 0.2, and results are capped at maxVal.
        float newMotorValue = Mathf.Clamp(offset + speed * (1f - offset), offset, maxVal);

        foreach (Rewired.Joystick joystick in player.controllers.Joysticks)
        {
            if (!joystick.supportsVibration)
                continue;

            // Every motor of each joystick that supports vibration gets the same strength for the
            // same duration.
            for (int i = 0; i < joystick.vibrationMotorCount; i++)
            {
                joystick.SetVibration(i, newMotorValue, duration);
            }
        }
    }

    public string GetButtonName(ButtonName buttonName, bool color = true, bool onlyFirstName = false)
    {
        // Wraps the single button in a list, so both overloads share one lookup path.
        List<ButtonName> buttonNames = new List<ButtonName>();
        buttonNames.Add(buttonName);
        return GetButtonName(buttonNames, color, onlyFirstName);
    }

    public void ClearSavedButtons()
    {
        savedButtonNames.Clear();
    }

    public string GetButtonName(List<ButtonName> buttonNames, bool color = true, bool onlyFirstName = false)
    {
        List<string> rewiredNames = new List<string>();
        for (int i = 0; i < buttonNames.Count; i++)
        {
            ButtonName buttonName = buttonNames[i];
            List<string> foundNames = new List<string>();

            // Cached names answer full lookups, while onlyFirstName lookups always query Rewired
            // and never write to the cache.
            if (!onlyFirstName && savedButtonNames.ContainsKey(buttonName))
            {
                foundNames = savedButtonNames[buttonName];
            }
            else
            {
                if (controls == null || !controls.ContainsKey(buttonName) || controls[buttonName].rewiredNames.Count == 0)
                {
                    Debug.Log("Can't get buttonname for '" + buttonName + "'!");
                }
                else
                {
                    // Falls back to Keyboard when no controller has been active yet. Mouse and
                    // keyboard are each paired with the other, so bindings on both are listed.
                    ControllerType ct = player.controllers.GetLastActiveController()?.type ?? ControllerType.Keyboard;
                    List<ControllerType> controllerTypes = new List<ControllerType> { ct };

                    if (ct == ControllerType.Mouse)
                        controllerTypes.Add(ControllerType.Keyboard);
                    else if (ct == ControllerType.Keyboard)
                        controllerTypes.Add(ControllerType.Mouse);

                    foreach (string name in controls[buttonName].rewiredNames)
                    {
                        foreach (ControllerType controllerType in controllerTypes)
                        {
                            foreach (ActionElementMap aem in player.controllers.maps.ElementMapsWithAction(controllerType, name, true))
                            {
                                if (aem != null)
                                {
                                    foundNames.Add(aem.elementIdentifierName);
                                    // This break leaves only the innermost loop, so later
                                    // controller types and action names can still add names. The
                                    // outer break below then stops after the first button that
                                    // found any.
                                    if (onlyFirstName)
                                        break;
                                }
                            }
                        }
                    }
                }

                // Empty results are not cached, so a missing binding is looked up again on the
                // next call.
                if (foundNames.Count > 0 && !onlyFirstName)
                    savedButtonNames[buttonName] = foundNames;
            }

            rewiredNames.AddRange(foundNames);

            if (onlyFirstName && rewiredNames.Count > 0)
                break;
        }

        // Falls back to the enum name of the first button, or to "???" when the list is empty.
        if (rewiredNames.Count == 0)
        {
            if (buttonNames.Count > 0)
                return buttonNames[0].ToString();

            return "???";
        }

        string returnString = "";
        for (int i = 0; i < rewiredNames.Count; i++)
        {
            if (i > 0)
                returnString += " / ";

            if (color)
                returnString += SV.MakeColorText(rewiredNames[i], SV.Color_Button);
            else
                returnString += rewiredNames[i];
        }

        // Replace certain names
        returnString = returnString.Replace("Right Trigger", "RT");
        // These replacements run on the joined string, coloured or not, so they also shorten names
        // that sit inside colour markup.
        returnString = returnString.Replace("Left Trigger", "LT");
        returnString = returnString.Replace("Right Shoulder", "RB");
        returnString = returnString.Replace("Right Button", "RB");
        returnString = returnString.Replace("Left Shoulder", "LB");
        returnString = returnString.Replace("Left Button", "LB");
        returnString = returnString.Replace("Left Mouse Button", "LM");
        returnString = returnString.Replace("Right Mouse Button", "RM");

        return returnString;
    }

    public string DecodeButtonName(ButtonName bn)
    {
        List<ButtonName> buttonNames = new List<ButtonName>();
        buttonNames.Add(bn);
        return DecodeButtonName(buttonNames);
    }

    public string DecodeButtonName(List<ButtonName> buttonNames)
    {
        // Example: buttons with enum values 3 and 5 give "@Button_3_Button_5_@", which
        // ReplaceButtonNames parses back into both buttons.
        string returnString = "@";
        for (int i = 0; i < buttonNames.Count; i++)
        {
            returnString += "Button_" + ((int)buttonNames[i]).ToString() + "_";
        }
        returnString += "@";
        return returnString;
    }

    public string ReplaceButtonNames(string input)
    {
        // Splitting on '@' turns each token's inside into its own piece. Pieces that do not start
        // with "Button_" are copied unchanged, and the '@' characters themselves are dropped.
        string[] splits = input.Split('@');
        string returnString = "";

        for (int i = 0; i < splits.Length; i++)
        {
            if (!splits[i].StartsWith("Button_"))
            {
                returnString += splits[i];
                continue;
            }

            string[] splits_parts = splits[i].Split('_');
            List<ButtonName> buttonNames = new List<ButtonName>();

            // The parts alternate between "Button" and a number, so odd indexes hold the codes:
            // "Button_3_Button_5_" splits into Button, 3, Button, 5 and an empty part.
            for (int j = 1; j < splits_parts.Length; j += 2)
            {
                // A malformed code makes int.Parse throw a FormatException.
                int code = int.Parse(splits_parts[j]);
                buttonNames.Add((ButtonName)code);
            }

            // Each token is expanded with colour and with the full, cached list of names.
            returnString += GetButtonName(buttonNames, true, false);
        }

        return returnString;
    }
    #endregion
}
