using System.Collections.Generic;
using Engine.UI;

namespace UI
{
    /// <summary>
    /// Fills the option rows of a settings page from the settings shown.
    /// </summary>
    public class SettingsTableHelper
    {
        /// <summary>
        /// Row i shows setting i for i below count; the rows after it are hidden and can't be
        /// selected.
        /// </summary>
        public void PopulateList(UiToggleSettingsArray rows, List<SettingsElement> settings, int count)
        {
            for (int i = 0; i < rows.Length; ++i)
            {
                UiToggle row = rows[i];
                bool used = i < count;
                row._SetActive(used);
                row.interactable = used;
                if (used)
                {
                    row.SetOptions(settings[i].TitleKey, settings[i].OptionKeys);
                }
            }
        }
    }
}
