// Stand-in for the Rewired input asset (Player): one player's actions. The host or a test sets what is held
// (SetButton/SetAxis); the player samples that once per frame (Time.frameCount), so GetButtonDown is true in
// the first frame a button is seen held.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public class Player
    {
        private Dictionary<string, float> input = new Dictionary<string, float>();
        private Dictionary<string, float> current = new Dictionary<string, float>();
        private Dictionary<string, float> previous = new Dictionary<string, float>();
        private int sampledFrame = -1;

        public PlayerControllers controllers { get; } = new PlayerControllers();

        // Stand-in only: hold (true) or release (false) a button action.
        public void SetButton(string actionName, bool held)
        {
            input[actionName] = held ? 1f : 0f;
        }

        // Stand-in only: set an axis action's value (0 = at rest).
        public void SetAxis(string actionName, float value)
        {
            input[actionName] = value;
        }

        public float GetAxis(string actionName)
        {
            return Value(false, actionName);
        }

        public bool GetButton(string actionName)
        {
            return Value(false, actionName) != 0f;
        }

        public bool GetButtonDown(string actionName)
        {
            return Value(false, actionName) != 0f && Value(true, actionName) == 0f;
        }

        // The action's value sampled this frame, or in the frame sampled before
        private float Value(bool previousFrame, string actionName)
        {
            if (sampledFrame != Time.frameCount)
            {
                sampledFrame = Time.frameCount;
                previous = current;
                current = new Dictionary<string, float>(input);
            }
            float value;
            return (previousFrame ? previous : current).TryGetValue(actionName, out value) ? value : 0f;
        }
    }
}
