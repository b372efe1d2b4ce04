namespace Engine.UI
{
    /// <summary>
    /// The data of one row of a list. The list shows it in one of its row views while the row is
    /// on screen; a change to the data redraws that row.
    /// </summary>
    public abstract class UiListEntryDescription
    {
        private UiListEntry m_entry;

        /// <summary>
        /// Called by the row view that now shows the data (null when none does).
        /// </summary>
        public void Bind(UiListEntry entry)
        {
            m_entry = entry;
            Refresh();
        }

        /// <summary>
        /// Fills the row view from the data.
        /// </summary>
        protected abstract void Apply(UiListEntry entry);

        /// <summary>
        /// Redraws the row showing the data, if one does.
        /// </summary>
        protected void Refresh()
        {
            if (m_entry != null && m_entry.Description == this)
            {
                Apply(m_entry);
            }
        }
    }
}
