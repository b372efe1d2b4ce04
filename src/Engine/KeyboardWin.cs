using UnityEngine;

namespace Engine
{
    /// <summary>
    /// The keyboard and mouse. It cannot be unplugged.
    /// </summary>
    public class KeyboardWin : InputProvider
    {
        private int[] m_customKeyBindings = new int[0];

        /// <summary>
        /// The key code of each rebound action, by action index; -1 for the default key.
        /// </summary>
        public int[] CustomKeyBindings { get { return m_customKeyBindings; } }

        public override GameInputModule.eDeviceType GetDeviceType()
        {
            return GameInputModule.eDeviceType.Keyboard;
        }

        /// <summary>
        /// A key or mouse button went down this frame, other than a pad button.
        /// </summary>
        public override bool ActivatedThisFrame()
        {
            return Input.anyKeyDown && !JoypadWin.AnyJoystickButtonDown();
        }

        public void SetCustomKeyBindings(int[] keys)
        {
            m_customKeyBindings = keys == null ? new int[0] : (int[])keys.Clone();
        }
    }
}
