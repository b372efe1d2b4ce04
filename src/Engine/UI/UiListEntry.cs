using UnityEngine;

namespace Engine.UI
{
    /// <summary>
    /// The view of one visible row of a list: a label and a value, filled by the row data shown.
    /// </summary>
    public class UiListEntry : MonoBehaviour
    {
        [ShowInUiEditor]
        public UiText m_label;
        [ShowInUiEditor]
        public UiText m_value;

        private UiListEntryDescription m_description;

        /// <summary>
        /// The row data shown, or null for an empty row.
        /// </summary>
        public UiListEntryDescription Description
        {
            get { return m_description; }
        }

        public void SetDescription(UiListEntryDescription description)
        {
            m_description = description;
            if (description == null)
            {
                m_label.text = string.Empty;
                m_value.text = string.Empty;
            }
            else
            {
                description.Bind(this);
            }
        }
    }
}
