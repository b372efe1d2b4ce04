using UnityEngine;

namespace Engine
{
    /// <summary>
    /// The keyboard and mouse. It cannot be unplugged. Keys are told by their Windows virtual-key
    /// codes. Each keyboard action has a key: the default set comes from the key bindings
    /// settings; the custom set puts the player's keys over it.
    /// </summary>
    public class KeyboardWin : InputProvider
    {
        /// <summary>
        /// Unity's key codes and the Windows virtual-key codes of the keys other than letters and
        /// digits (whose codes are their upper-case characters).
        /// </summary>
        private static readonly KeyCode[] s_keyCodes =
        {
            KeyCode.Backspace, KeyCode.Tab, KeyCode.Return, KeyCode.Escape, KeyCode.Space,
            KeyCode.LeftArrow, KeyCode.UpArrow, KeyCode.RightArrow, KeyCode.DownArrow,
            KeyCode.LeftShift, KeyCode.RightShift, KeyCode.LeftControl, KeyCode.RightControl,
            KeyCode.LeftAlt, KeyCode.RightAlt, KeyCode.LeftWindows, KeyCode.RightWindows,
        };
        private static readonly int[] s_virtualKeys = { 8, 9, 13, 27, 32, 37, 38, 39, 40, 160, 161, 162, 163, 164, 165, 91, 92 };

        private int[] m_customKeyBindings = new int[0];
        private int[] m_customSet = new int[0];
        private bool m_useCustomSet;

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

        /// <summary>
        /// The keys of the four direction actions stand for the left stick: right and up give 1,
        /// left and down -1.
        /// </summary>
        public override float GetAxisValue(CommonGamePad.CommonAxes axis)
        {
            switch (axis)
            {
                case CommonGamePad.CommonAxes.AXIS_LEFT_STICK_X:
                    return ActionHeld(ControlsKeybindingsSettingsProperties.EControlsKeybindingsSettings.Right) - ActionHeld(ControlsKeybindingsSettingsProperties.EControlsKeybindingsSettings.Left);
                case CommonGamePad.CommonAxes.AXIS_LEFT_STICK_Y:
                    return ActionHeld(ControlsKeybindingsSettingsProperties.EControlsKeybindingsSettings.Up) - ActionHeld(ControlsKeybindingsSettingsProperties.EControlsKeybindingsSettings.Down);
                default:
                    return 0f;
            }
        }

        /// <summary>
        /// 1 while the action's key is held, else 0.
        /// </summary>
        private float ActionHeld(ControlsKeybindingsSettingsProperties.EControlsKeybindingsSettings action)
        {
            return Input.GetKey(GetKeyCode(GetKeyForAction((int)action))) ? 1f : 0f;
        }

        /// <summary>
        /// Unity's key code of a virtual-key code; None for a key without one here.
        /// </summary>
        private static KeyCode GetKeyCode(int virtualKey)
        {
            if (virtualKey >= 'A' && virtualKey <= 'Z')
            {
                return KeyCode.A + (virtualKey - 'A');
            }
            if (virtualKey >= '0' && virtualKey <= '9')
            {
                return (KeyCode)virtualKey;
            }
            int index = System.Array.IndexOf(s_virtualKeys, virtualKey);
            return index >= 0 ? s_keyCodes[index] : KeyCode.None;
        }

        public void SetCustomKeyBindings(int[] keys)
        {
            m_customKeyBindings = keys == null ? new int[0] : (int[])keys.Clone();
        }

        /// <summary>
        /// The virtual-key code of a key that went down this frame, or -1.
        /// </summary>
        public int GetCurrentPressedKey()
        {
            for (int i = 0; i < s_keyCodes.Length; ++i)
            {
                if (Input.GetKeyDown(s_keyCodes[i]))
                {
                    return s_virtualKeys[i];
                }
            }
            for (int code = (int)KeyCode.A; code <= (int)KeyCode.Z; ++code)
            {
                if (Input.GetKeyDown((KeyCode)code))
                {
                    return code - 'a' + 'A';
                }
            }
            for (int code = (int)KeyCode.Alpha0; code <= (int)KeyCode.Alpha0 + 9; ++code)
            {
                if (Input.GetKeyDown((KeyCode)code))
                {
                    return code;
                }
            }
            return -1;
        }

        /// <summary>
        /// The name of a virtual-key code as a key row shows it; empty for -1 (no key).
        /// </summary>
        public static string GetKeyName(int virtualKey)
        {
            if ((virtualKey >= 'A' && virtualKey <= 'Z') || (virtualKey >= '0' && virtualKey <= '9'))
            {
                return ((char)virtualKey).ToString();
            }
            int index = System.Array.IndexOf(s_virtualKeys, virtualKey);
            return index >= 0 ? s_keyCodes[index].ToString() : (virtualKey < 0 ? string.Empty : virtualKey.ToString());
        }

        /// <summary>
        /// The key of the action in the set in use (the custom set once switched to, else the
        /// default); -1 for an action without one.
        /// </summary>
        public int GetKeyForAction(int action)
        {
            int[] keys = m_useCustomSet ? m_customSet : GetDefaultKeys();
            return action >= 0 && action < keys.Length ? keys[action] : -1;
        }

        /// <summary>
        /// Makes the custom set again: the player's keys (CustomKeyBindings) over the defaults.
        /// </summary>
        public void UpdateCustomBindingSet()
        {
            m_customSet = GetDefaultKeys();
            for (int i = 0; i < m_customSet.Length && i < m_customKeyBindings.Length; ++i)
            {
                if (m_customKeyBindings[i] >= 0)
                {
                    m_customSet[i] = m_customKeyBindings[i];
                }
            }
        }

        public void SwitchToCustomBindingSet()
        {
            m_useCustomSet = true;
        }

        /// <summary>
        /// Drops the player's keys: the custom set is the default set again.
        /// </summary>
        public void RevertCustomToDefaultBindingSet()
        {
            m_customKeyBindings = new int[0];
            m_customSet = GetDefaultKeys();
        }

        /// <summary>
        /// The default key of each action, from the key bindings settings.
        /// </summary>
        public static int[] GetDefaultKeys()
        {
            ControlsKeybindingsSettingsProperties settings = GameAssetSystem.GetAsset<ControlsKeybindingsSettingsProperties>();
            int[] keys = new int[settings.ControlsKeybindingsSettingsArray.Count];
            for (int i = 0; i < keys.Length; ++i)
            {
                keys[i] = settings.ControlsKeybindingsSettingsArray[i].DefaultKey;
            }
            return keys;
        }
    }
}
