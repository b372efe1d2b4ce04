using System.Collections.Generic;
using Engine;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// The control settings, in the order of EControlsSettings.
    /// </summary>
    [GameAsset(GameAssetLoadType.eLoadOnDemand, FriendlyName = "Controls Settings Properties")]
    public class ControlsSettingsProperties : ScriptableObject
    {
        /// <summary>
        /// A control setting; its value is its index in ControlsSettingsArray.
        /// </summary>
        public enum EControlsSettings
        {
            Vibration = 0,
            JoypadConfiguration = 1,
            KeyBindings = 2,
        }

        [SerializeField]
        private List<SettingsElement> m_settings = new List<SettingsElement>
        {
            new SettingsElement("lng_vibration", "lng_off", "lng_on"),
            new SettingsElement("lng_joypad_configuration", "lng_layout_1", "lng_layout_2", "lng_layout_3"),
            new SettingsElement("lng_key_bindings"),
        };

        public List<SettingsElement> ControlsSettingsArray { get { return m_settings; } }
    }
}
