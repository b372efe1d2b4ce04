using System;

namespace Engine.UI
{
    /// <summary>
    /// A fixed array of the option rows of a settings page.
    /// </summary>
    [Serializable]
    public class UiToggleSettingsArray : ExtendedArray<UiToggle>
    {
        public UiToggleSettingsArray(int size) : base(size)
        {
        }
    }
}
