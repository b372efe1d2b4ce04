using System.Collections.Generic;
using Player;

namespace Engine.UI
{
    /// <summary>
    /// A row that cycles through options with left and right: it shows its label and the current
    /// option (localisation keys), and runs the handler its view names when the option changes.
    /// </summary>
    public class UiToggle : UiSelectable
    {
        [ShowInUiEditor]
        public UiText m_label;
        [ShowInUiEditor]
        public UiText m_value;

        /// <summary>
        /// The name of the page's [UiActionable] handler run after the option changed.
        /// </summary>
        public string m_actionName = string.Empty;

        private readonly List<string> m_options = new List<string>();
        private int m_currentIndex;

        /// <summary>
        /// The option shown. Set from code it is kept within the options (any value while there
        /// are none).
        /// </summary>
        public int CurrentIndex
        {
            get { return m_currentIndex; }
            set
            {
                m_currentIndex = m_options.Count == 0 ? value : UnityEngine.Mathf.Clamp(value, 0, m_options.Count - 1);
                if (m_value != null)
                {
                    m_value.text = m_options.Count == 0 ? string.Empty : m_options[m_currentIndex];
                }
            }
        }

        /// <summary>
        /// Gives the row its label and options; the current option is kept when still valid.
        /// </summary>
        public void SetOptions(string labelKey, IList<string> optionKeys)
        {
            if (m_label != null)
            {
                m_label.text = labelKey;
            }
            m_options.Clear();
            m_options.AddRange(optionKeys);
            CurrentIndex = m_currentIndex;
        }

        /// <summary>
        /// Left and right step through the options, wrapping at the ends.
        /// </summary>
        public override bool _HandleInput(Persona persona)
        {
            int step = 0;
            if (UiInput.WasPressed(persona, UiInput.EInputType.Left))
            {
                step = -1;
            }
            else if (UiInput.WasPressed(persona, UiInput.EInputType.Right))
            {
                step = 1;
            }
            if (step == 0 || !interactable || m_options.Count == 0)
            {
                return false;
            }
            CurrentIndex = (m_currentIndex + step + m_options.Count) % m_options.Count;
            UiPage page = GetOwnerPage();
            if (page != null && !string.IsNullOrEmpty(m_actionName))
            {
                page.InvokeAction(m_actionName);
            }
            return true;
        }
    }
}
