using System;
using System.Collections.Generic;
using UnityEngine;

namespace Engine.UI
{
    /// <summary>
    /// A popup as a designer makes it: the localisation keys of its title and body, its flags and
    /// its buttons, each button running a [UiActionable] handler of the page the popup is for.
    /// </summary>
    [Serializable]
    public class PopupTrigger
    {
        [Serializable]
        public class Button
        {
            public string m_textKey;
            public UiInput.EInputType m_input;
            /// <summary>
            /// The handler's name; empty for a button that only closes the popup.
            /// </summary>
            public string m_actionName;

            /// <summary>
            /// A handler outside the page that the view wires to the button instead; null for none.
            /// </summary>
            public SimpleCallback m_callback;

            public Button(string textKey, UiInput.EInputType input, string actionName)
            {
                m_textKey = textKey;
                m_input = input;
                m_actionName = actionName;
            }
        }

        public PopupData.EFlags m_flags = PopupData.EFlags.Exitable;
        public List<Button> m_buttons = new List<Button>();

        [SerializeField]
        private string m_titleKey;

        [SerializeField]
        private string m_bodyKey;

        public PopupTrigger(string titleKey, string bodyKey)
        {
            m_titleKey = titleKey;
            m_bodyKey = bodyKey;
        }

        public string TitleKey { get { return m_titleKey; } }
        public string BodyKey { get { return m_bodyKey; } }
    }
}
