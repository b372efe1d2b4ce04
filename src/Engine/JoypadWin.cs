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

        /// <summary>
        /// The Input Manager's axes of joystick n (from 1) are "Joy n X" and "Joy n Y", by
        /// CommonAxes: the left stick, right and up positive (Y inverted from the device's).
        /// </summary>
        private static readonly string[] s_axisNames = { "X", "Y" };

        /// <summary>
        /// How far the stick goes along an axis before it counts as a menu move.
        /// </summary>
        private const float c_stickMoveThreshold = 0.5f;

        private readonly int m_slot;
        /// <summary>
        /// The stick's side along each axis (-1, 0 or 1) when last read (in frame m_stickFrame)
        /// and when read before that.
        /// </summary>
        private readonly int[] m_stickSide = new int[2];
        private readonly int[] m_lastStickSide = new int[2];
        private int m_stickFrame = -1;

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

        public bool GetButtonDown(int button)
        {
            return !IsDisconnected() && Input.GetKeyDown((KeyCode)(c_firstJoystickButton + m_slot * c_buttonsPerJoystick + button));
        }

        public override float GetAxisValue(CommonGamePad.CommonAxes axis)
        {
            return IsDisconnected() ? 0f : Input.GetAxis("Joy " + (m_slot + 1) + " " + s_axisNames[(int)axis]);
        }

        /// <summary>
        /// The stick went past the move threshold toward that side (1 or -1) of the axis this
        /// frame: a stick held there gives it once.
        /// </summary>
        public bool StickMovedThisFrame(CommonGamePad.CommonAxes axis, int side)
        {
            if (m_stickFrame != Time.frameCount)
            {
                m_stickFrame = Time.frameCount;
                for (int i = 0; i < m_stickSide.Length; ++i)
                {
                    float value = GetAxisValue((CommonGamePad.CommonAxes)i);
                    m_lastStickSide[i] = m_stickSide[i];
                    m_stickSide[i] = value >= c_stickMoveThreshold ? 1 : (value <= -c_stickMoveThreshold ? -1 : 0);
                }
            }
            return m_stickSide[(int)axis] == side && m_lastStickSide[(int)axis] != side;
        }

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
