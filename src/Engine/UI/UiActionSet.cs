using System;
using System.Collections.Generic;

namespace Engine.UI
{
    /// <summary>
    /// A named set of a page's actions: which menu input runs which of the page's [UiActionable]
    /// handlers, with the prompt shown for it. A page switches between its sets by name.
    /// </summary>
    [Serializable]
    public class UiActionSet
    {
        [Serializable]
        public class Action
        {
            public UiInput.EInputType m_input;
            public string m_handler;
            /// <summary>
            /// The localisation key of the on-screen prompt.
            /// </summary>
            public string m_promptKey;

            public Action(UiInput.EInputType input, string handler, string promptKey)
            {
                m_input = input;
                m_handler = handler;
                m_promptKey = promptKey;
            }
        }

        public string m_name;
        public List<Action> m_actions = new List<Action>();

        public UiActionSet(string name, params Action[] actions)
        {
            m_name = name;
            m_actions.AddRange(actions);
        }
    }
}
