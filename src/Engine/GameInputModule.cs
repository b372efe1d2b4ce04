using System;
using System.Collections.Generic;
using System.Linq;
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
            SteamPad,
        }

        private const int c_padStartButton = 7;

        private static GameInputModule s_instance = null;

        private InputProvider[] m_providers = new InputProvider[0];
        private InputProvider[] m_connectedProviders = new InputProvider[0];
        private readonly List<JoypadWin> m_pads = new List<JoypadWin>();
        private eInputType m_inputType = eInputType.SinglePlayer;

        public static GameInputModule Instance()
        {
            return s_instance;
        }

        /// <summary>
        /// Every device: the keyboard first, then the pads by slot. The module's own array: a
        /// device put in it in place of another is the one used from then on.
        /// </summary>
        public InputProvider[] AllInputProviders { get { return m_providers; } }

        /// <summary>
        /// The devices plugged in, in the same order; the module's own array, made again at the
        /// next update when a device is plugged in or out.
        /// </summary>
        public InputProvider[] ConnectedInputProviders { get { return m_connectedProviders; } }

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
            for (int i = 0; i < m_providers.Length; ++i)
            {
                if (!m_providers[i].IsDisconnected())
                {
                    return m_providers[i];
                }
            }
            return null;
        }

        /// <summary>
        /// The first plugged-in device on which start was pressed this frame (Return on the
        /// keyboard, the Start button on a pad), or null.
        /// </summary>
        public InputProvider CheckForPressStart()
        {
            for (int i = 0; i < m_connectedProviders.Length; ++i)
            {
                JoypadWin pad = m_connectedProviders[i] as JoypadWin;
                bool pressed = pad != null ? pad.GetButtonDown(c_padStartButton) : m_connectedProviders[i] is KeyboardWin && Input.GetKeyDown(KeyCode.Return);
                if (pressed)
                {
                    return m_connectedProviders[i];
                }
            }
            return null;
        }

        /// <summary>
        /// The first device of that type, or null.
        /// </summary>
        public InputProvider GetFirstInputOfType(eDeviceType type)
        {
            for (int i = 0; i < m_providers.Length; ++i)
            {
                if (m_providers[i].GetDeviceType() == type)
                {
                    return m_providers[i];
                }
            }
            return null;
        }

        void Awake()
        {
            s_instance = this;
            m_providers = new InputProvider[] { new KeyboardWin() };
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
        /// A joystick slot seen for the first time gets its pad; the connected devices are listed
        /// again when they changed.
        /// </summary>
        private void FindNewPads()
        {
            string[] names = Input.GetJoystickNames();
            for (int slot = m_pads.Count; slot < names.Length; ++slot)
            {
                JoypadWin pad = new JoypadWin(slot);
                m_pads.Add(pad);
                Array.Resize(ref m_providers, m_providers.Length + 1);
                m_providers[m_providers.Length - 1] = pad;
            }
            List<InputProvider> connected = new List<InputProvider>();
            for (int i = 0; i < m_providers.Length; ++i)
            {
                if (!m_providers[i].IsDisconnected())
                {
                    connected.Add(m_providers[i]);
                }
            }
            if (!connected.SequenceEqual(m_connectedProviders))
            {
                m_connectedProviders = connected.ToArray();
            }
        }
    }
}
