// Stand-in for the Unity engine: Input holds what the host side presses (nothing by default).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>();
        private static readonly HashSet<int> s_mouseButtonsDown = new HashSet<int>();

        public static bool GetKeyDown(KeyCode key)
        {
            return s_keysDown.Contains(key);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return s_mouseButtonsDown.Contains(button);
        }

        /// <summary>
        /// Host side: the key goes down in the coming frame.
        /// </summary>
        public static void PressKey(KeyCode key)
        {
            s_keysDown.Add(key);
        }

        /// <summary>
        /// Host side: the mouse button goes down in the coming frame.
        /// </summary>
        public static void PressMouseButton(int button)
        {
            s_mouseButtonsDown.Add(button);
        }

        internal static void EndFrame()
        {
            s_keysDown.Clear();
            s_mouseButtonsDown.Clear();
        }
    }
}
