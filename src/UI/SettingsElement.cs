using System;
using System.Collections.Generic;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// One setting of a settings page: its name and its options (localisation keys).
    /// </summary>
    [Serializable]
    public class SettingsElement
    {
        [SerializeField]
        private string m_titleKey;
        [SerializeField]
        private List<string> m_optionKeys;

        public SettingsElement(string titleKey, params string[] optionKeys)
        {
            m_titleKey = titleKey;
            m_optionKeys = new List<string>(optionKeys);
        }

        public string TitleKey { get { return m_titleKey; } }

        public List<string> OptionKeys { get { return m_optionKeys; } }
    }
}
