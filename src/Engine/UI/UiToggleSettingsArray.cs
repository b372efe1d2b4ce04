/*
 * Declares UiToggleSettingsArray, a serializable ExtendedArray of UiToggle whose one constructor
 * passes the given size.
 */
using System;

namespace Engine.UI
{
    [Serializable]
    public class UiToggleSettingsArray : ExtendedArray<UiToggle>
    {
        public UiToggleSettingsArray(int size) : base(size)
        {
        }
    }
}
