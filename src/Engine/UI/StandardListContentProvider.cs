using System;
using System.Collections.Generic;

namespace Engine.UI
{
    /// <summary>
    /// The rows of a list, in order. The list showing them is told of every change.
    /// </summary>
    public class StandardListContentProvider
    {
        private readonly List<UiListEntryDescription> m_entries = new List<UiListEntryDescription>();

        /// <summary>
        /// Raised when rows were added or cleared.
        /// </summary>
        public event Action OnChanged;

        public void Clear()
        {
            m_entries.Clear();
            Changed();
        }

        public void Add(UiListEntryDescription entry)
        {
            m_entries.Add(entry);
            Changed();
        }

        public int GetEntryCount()
        {
            return m_entries.Count;
        }

        public UiListEntryDescription GetEntry(int index)
        {
            return m_entries[index];
        }

        private void Changed()
        {
            Action handler = OnChanged;
            if (handler != null)
            {
                handler();
            }
        }
    }
}
