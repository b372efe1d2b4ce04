using System.Collections.Generic;
using UnityEngine;

namespace Engine
{
    /// <summary>
    /// The game module of the input devices: the keyboard, and one pad per joystick slot that has
    /// had a pad plugged in, found each frame from the host's joystick list.
    /// </summary>
    public class GameInputModule : MonoBehaviour
    {
        /// <summary>
        /// Which of a persona's device lists is in use.
        /// </summary>
        public enum eInputType
        {
            SinglePlayer,
            Multiplayer,
        }

        public enum eDeviceType
        {
            Keyboard,
            Joypad,
        }

        private static GameInputModule s_instance = null;

        private readonly List<InputProvider> m_providers = new List<InputProvider>();
        private readonly List<JoypadWin> m_pads = new List<JoypadWin>();
        private eInputType m_inputType = eInputType.SinglePlayer;

        public static GameInputModule Instance()
        {
            return s_instance;
        }

        /// <summary>
        /// Every device: the keyboard first, then the pads by slot.
        /// </summary>
        public InputProvider[] AllInputProviders { get { return m_providers.ToArray(); } }

        public eInputType InputType { get { return m_inputType; } }

        public void SetInputType(eInputType inputType)
        {
            m_inputType = inputType;
        }

        /// <summary>
        /// The first device that is plugged in.
        /// </summary>
        public InputProvider GetFirstValidInputProvider()
        {
            for (int i = 0; i < m_providers.Count; ++i)
            {
                if (!m_providers[i].IsDisconnected())
                {
                    return m_providers[i];
                }
            }
            return null;
        }

        void Awake()
        {
            s_instance = this;
            m_providers.Add(new KeyboardWin());
            FindNewPads();
        }

        void Update()
        {
            FindNewPads();
        }

        void OnDestroy()
        {
            if (s_instance == this)
            {
                s_instance = null;
            }
        }

        /// <summary>
        /// A joystick slot seen for the first time gets its pad.
        /// </summary>
        private void FindNewPads()
        {
            string[] names = Input.GetJoystickNames();
            for (int slot = m_pads.Count; slot < names.Length; ++slot)
            {
                JoypadWin pad = new JoypadWin(slot);
                m_pads.Add(pad);
                m_providers.Add(pad);
            }
        }
    }
}
