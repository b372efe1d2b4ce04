using UnityEngine;

namespace Engine
{
    /// <summary>
    /// The pad in one joystick slot of the machine. The slot stays the pad's when it is unplugged,
    /// so a pad plugged in again into that slot is the same device.
    /// </summary>
    public class JoypadWin : InputProvider
    {
        /// <summary>
        /// Unity's key codes of the first button of the first joystick, and the buttons per
        /// joystick: joystick n (from 1) button b is c_firstJoystickButton + (n - 1) * 20 + b. The
        /// codes from 330 are the buttons of any joystick.
        /// </summary>
        private const int c_anyJoystickButton = 330;
        private const int c_firstJoystickButton = 350;
        private const int c_buttonsPerJoystick = 20;
        private const int c_maxJoysticks = 8;

        private readonly int m_slot;

        public JoypadWin(int slot)
        {
            m_slot = slot;
        }

        /// <summary>
        /// The index in Input.GetJoystickNames.
        /// </summary>
        public int Slot { get { return m_slot; } }

        public override GameInputModule.eDeviceType GetDeviceType()
        {
            return GameInputModule.eDeviceType.Joypad;
        }

        public override bool IsDisconnected()
        {
            string[] names = Input.GetJoystickNames();
            return m_slot >= names.Length || names[m_slot] == "";
        }

        /// <summary>
        /// One of the pad's buttons went down this frame.
        /// </summary>
        public override bool ActivatedThisFrame()
        {
            if (IsDisconnected())
            {
                return false;
            }
            int first = c_firstJoystickButton + m_slot * c_buttonsPerJoystick;
            for (int button = 0; button < c_buttonsPerJoystick; ++button)
            {
                if (Input.GetKeyDown((KeyCode)(first + button)))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The pad's button of that number went down this frame.
        /// </summary>
        public bool GetButtonDown(int button)
        {
            return !IsDisconnected() && Input.GetKeyDown((KeyCode)(c_firstJoystickButton + m_slot * c_buttonsPerJoystick + button));
        }

        /// <summary>
        /// A button of any pad went down this frame.
        /// </summary>
        public static bool AnyJoystickButtonDown()
        {
            int last = c_firstJoystickButton + c_maxJoysticks * c_buttonsPerJoystick;
            for (int code = c_anyJoystickButton; code < last; ++code)
            {
                if (Input.GetKeyDown((KeyCode)code))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
