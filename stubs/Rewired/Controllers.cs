// Stand-in for the Rewired input asset (controllers and their maps): a keyboard and a mouse with a plain
// default map, and no joysticks.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public enum ControllerType
    {
        Keyboard,
        Mouse,
        Joystick,
    }

    public class Controller
    {
        public ControllerType type { get; }

        public Controller(ControllerType type)
        {
            this.type = type;
        }
    }

    public class Mouse : Controller
    {
        public Mouse() : base(ControllerType.Mouse) { }

        // Set by the host or a test (pixels).
        public Vector2 screenPosition { get; set; }
    }

    // No joystick is attached in this stand-in; the type exists for the rumble loop.
    public class Joystick : Controller
    {
        public Joystick() : base(ControllerType.Joystick) { }

        public bool supportsVibration { get { return false; } }
        public int vibrationMotorCount { get { return 0; } }

        public void SetVibration(int motorIndex, float motorLevel, float duration)
        {
        }
    }

    public class ActionElementMap
    {
        public string elementIdentifierName { get; }

        public ActionElementMap(string elementIdentifierName)
        {
            this.elementIdentifierName = elementIdentifierName;
        }
    }

    public class PlayerControllers
    {
        private readonly Controller keyboard = new Controller(ControllerType.Keyboard);

        public List<Joystick> Joysticks { get; } = new List<Joystick>();
        public ControllerMaps maps { get; } = new ControllerMaps();

        public Controller GetLastActiveController()
        {
            return keyboard;
        }
    }

    public class ControllerMaps
    {
        // The default keyboard and mouse map: action name -> names of the elements bound to it.
        private static readonly Dictionary<string, string[]> keyboardMap = new Dictionary<string, string[]>
        {
            { "Horizontal", new[] { "A", "D" } },
            { "Vertical", new[] { "W", "S" } },
            { "Jump", new[] { "Space" } },
            { "TimeFreeze", new[] { "Q" } },
            { "Shrink", new[] { "E" } },
            { "ToggleMap", new[] { "M" } },
            { "Escape", new[] { "Escape" } },
        };
        private static readonly Dictionary<string, string[]> mouseMap = new Dictionary<string, string[]>
        {
            { "Fire", new[] { "Left Mouse Button" } },
            { "Zoom", new[] { "Mouse Wheel" } },
            { "Fire_X", new[] { "Mouse X" } },
            { "Fire_Y", new[] { "Mouse Y" } },
        };

        public IEnumerable<ActionElementMap> ElementMapsWithAction(ControllerType controllerType, string actionName, bool skipDisabledMaps)
        {
            Dictionary<string, string[]> map = controllerType == ControllerType.Keyboard ? keyboardMap
                : controllerType == ControllerType.Mouse ? mouseMap : null;
            if (map == null || !map.ContainsKey(actionName))
                yield break;
            foreach (string element in map[actionName])
                yield return new ActionElementMap(element);
        }
    }
}
