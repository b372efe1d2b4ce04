namespace Engine.UI
{
    /// <summary>
    /// A list longer than its row views: it keeps the current row and scrolls so that the current
    /// row stays among the rows on screen.
    /// </summary>
    public class ScrollingList
    {
        private readonly UiListDescription m_description;
        private StandardListContentProvider m_provider;
        private int m_currentIndex;
        private int m_firstVisible;

        public ScrollingList(UiListDescription description)
        {
            m_description = description;
        }

        public UiListDescription ListDescription
        {
            get { return m_description; }
        }

        public int CurrentIndex
        {
            get { return m_currentIndex; }
        }

        /// <summary>
        /// The data of the current row, or null when the list is empty.
        /// </summary>
        public UiListEntryDescription CurrentEntry
        {
            get { return m_provider != null && m_currentIndex < m_provider.GetEntryCount() ? m_provider.GetEntry(m_currentIndex) : null; }
        }

        /// <summary>
        /// Shows the provider's rows, and follows its changes.
        /// </summary>
        public void SetContentProvider(StandardListContentProvider provider)
        {
            if (m_provider != null)
            {
                m_provider.OnChanged -= Refresh;
            }
            m_provider = provider;
            m_provider.OnChanged += Refresh;
            Refresh();
        }

        /// <summary>
        /// Moves the current row by the step, within the list; false when it could not move.
        /// </summary>
        public bool MoveBy(int step)
        {
            int count = m_provider != null ? m_provider.GetEntryCount() : 0;
            int index = UnityEngine.Mathf.Clamp(m_currentIndex + step, 0, UnityEngine.Mathf.Max(count - 1, 0));
            if (index == m_currentIndex)
            {
                return false;
            }
            m_currentIndex = index;
            Refresh();
            return true;
        }

        /// <summary>
        /// Keeps the current row within the list and on screen, and gives each row view its data.
        /// </summary>
        private void Refresh()
        {
            UiListEntry[] rows = m_description.ListEntries;
            int count = m_provider.GetEntryCount();
            m_currentIndex = UnityEngine.Mathf.Clamp(m_currentIndex, 0, UnityEngine.Mathf.Max(count - 1, 0));
            if (m_currentIndex < m_firstVisible)
            {
                m_firstVisible = m_currentIndex;
            }
            else if (rows.Length > 0 && m_currentIndex >= m_firstVisible + rows.Length)
            {
                m_firstVisible = m_currentIndex - rows.Length + 1;
            }
            for (int i = 0; i < rows.Length; ++i)
            {
                int index = m_firstVisible + i;
                rows[i].SetDescription(index < count ? m_provider.GetEntry(index) : null);
            }
        }
    }
}
