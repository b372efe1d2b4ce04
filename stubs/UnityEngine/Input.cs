// Stand-in for the Unity engine: Input holds what the host side presses, pushes and plugs in (nothing by default).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_keysHeld = new HashSet<KeyCode>();
        private static readonly HashSet<int> s_mouseButtonsDown = new HashSet<int>();
        private static readonly List<string> s_joystickNames = new List<string>();
        private static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();
        private static string s_inputString = string.Empty;

        /// <summary>
        /// True when any key or mouse button went down this frame.
        /// </summary>
        public static bool anyKeyDown
        {
            get { return s_keysDown.Count > 0 || s_mouseButtonsDown.Count > 0; }
        }

        /// <summary>
        /// The text typed this frame; a line typed in full ends with "\n".
        /// </summary>
        public static string inputString
        {
            get { return s_inputString; }
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return s_keysDown.Contains(key);
        }

        /// <summary>
        /// True while the key is held: from its press until the host releases it.
        /// </summary>
        public static bool GetKey(KeyCode key)
        {
            return s_keysHeld.Contains(key);
        }

        /// <summary>
        /// The value of the named axis of the Input Manager, -1 to 1; 0 for an axis nobody set.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            float value;
            return s_axes.TryGetValue(axisName, out value) ? value : 0f;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return s_mouseButtonsDown.Contains(button);
        }

        /// <summary>
        /// One name per joystick slot ever connected; "" for a slot whose pad is disconnected.
        /// </summary>
        public static string[] GetJoystickNames()
        {
            return s_joystickNames.ToArray();
        }

        /// <summary>
        /// Host side: the key goes down in the coming frame.
        /// </summary>
        public static void PressKey(KeyCode key)
        {
            s_keysDown.Add(key);
            s_keysHeld.Add(key);
        }

        /// <summary>
        /// Host side: the key held since its press is let go.
        /// </summary>
        public static void ReleaseKey(KeyCode key)
        {
            s_keysHeld.Remove(key);
        }

        /// <summary>
        /// Host side: the named axis stays at that value until set again.
        /// </summary>
        public static void SetAxis(string axisName, float value)
        {
            s_axes[axisName] = value;
        }

        /// <summary>
        /// Host side: the text is typed in the coming frame.
        /// </summary>
        public static void TypeText(string text)
        {
            s_inputString += text;
        }

        /// <summary>
        /// Host side: the mouse button goes down in the coming frame.
        /// </summary>
        public static void PressMouseButton(int button)
        {
            s_mouseButtonsDown.Add(button);
        }

        /// <summary>
        /// Host side: a pad is plugged in. It takes the first empty slot, else a new one; returns
        /// the slot's index.
        /// </summary>
        public static int ConnectJoystick(string name)
        {
            int index = s_joystickNames.IndexOf("");
            if (index < 0)
            {
                s_joystickNames.Add(name);
                return s_joystickNames.Count - 1;
            }
            s_joystickNames[index] = name;
            return index;
        }

        /// <summary>
        /// Host side: the pad in that slot is unplugged; the slot stays, with an empty name.
        /// </summary>
        public static void DisconnectJoystick(int index)
        {
            s_joystickNames[index] = "";
        }

        internal static void EndFrame()
        {
            s_keysDown.Clear();
            s_mouseButtonsDown.Clear();
            s_inputString = string.Empty;
        }

        /// <summary>
        /// Clears the keys, the mouse buttons, the typed text, the axes and the joystick slots.
        /// </summary>
        internal static void Reset()
        {
            EndFrame();
            s_keysHeld.Clear();
            s_axes.Clear();
            s_joystickNames.Clear();
        }
    }
}
