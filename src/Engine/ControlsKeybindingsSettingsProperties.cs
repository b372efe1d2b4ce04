using System;
using System.Collections.Generic;
using UnityEngine;

namespace Engine
{
    /// <summary>
    /// The keyboard actions a player can rebind, in order, each with its name and default key.
    /// </summary>
    [GameAsset(GameAssetLoadType.eLoadOnDemand, FriendlyName = "Controls Keybindings Settings Properties")]
    public class ControlsKeybindingsSettingsProperties : ScriptableObject
    {
        /// <summary>
        /// A keyboard action, by its index in ControlsKeybindingsSettingsArray.
        /// </summary>
        public enum EControlsKeybindingsSettings
        {
            Up,
            Down,
            Left,
            Right,
        }

        [Serializable]
        public class KeybindingSetting
        {
            [SerializeField]
            private string m_nameKey;
            [SerializeField]
            private int m_defaultKey;

            public KeybindingSetting(string nameKey, int defaultKey)
            {
                m_nameKey = nameKey;
                m_defaultKey = defaultKey;
            }

            /// <summary>
            /// The localisation key of the action's name.
            /// </summary>
            public string NameKey { get { return m_nameKey; } }

            /// <summary>
            /// The Windows virtual-key code of the action's default key.
            /// </summary>
            public int DefaultKey { get { return m_defaultKey; } }
        }

        [SerializeField]
        private List<KeybindingSetting> m_keybindings = new List<KeybindingSetting>();

        public List<KeybindingSetting> ControlsKeybindingsSettingsArray { get { return m_keybindings; } }
    }
}
