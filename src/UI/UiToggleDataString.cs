using System;

namespace UI
{
    /// <summary>
    /// The value behind one option of a toggle, as text.
    /// </summary>
    [Serializable]
    public class UiToggleDataString
    {
        public string m_value;

        public UiToggleDataString(string value)
        {
            m_value = value;
        }
    }
}
