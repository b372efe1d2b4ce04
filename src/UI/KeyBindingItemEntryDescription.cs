using Engine;
using Engine.UI;

namespace UI
{
    /// <summary>
    /// A row of the key bindings: the keyboard action's name and its key (a Windows virtual-key
    /// code, -1 while unbound).
    /// </summary>
    public class KeyBindingItemEntryDescription : UiListEntryDescription
    {
        private readonly ControlsKeybindingsSettingsProperties.EControlsKeybindingsSettings m_setting;
        private readonly ControlsKeybindingsSettingsProperties.KeybindingSetting m_description;
        private int m_key;

        public KeyBindingItemEntryDescription(int index, ControlsKeybindingsSettingsProperties.EControlsKeybindingsSettings setting, ControlsKeybindingsSettingsProperties.KeybindingSetting description, MP_Settings_Controls_Keybinds page, int key)
        {
            m_setting = setting;
            m_description = description;
            m_key = key;
        }

        public ControlsKeybindingsSettingsProperties.EControlsKeybindingsSettings Setting { get { return m_setting; } }

        /// <summary>
        /// The key; a change shows on the row at once.
        /// </summary>
        public int Key
        {
            get { return m_key; }
            set
            {
                m_key = value;
                Refresh();
            }
        }

        protected override void Apply(UiListEntry entry)
        {
            entry.m_label.text = m_description.NameKey;
            entry.m_value.text = KeyboardWin.GetKeyName(m_key);
        }
    }
}
