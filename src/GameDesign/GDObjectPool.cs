using System.Collections.Generic;

namespace GameDesign
{
    /// <summary>
    /// A fixed set of reusable items: each is either available or in use. Taking one from an
    /// empty pool gives null; nothing is created on demand.
    /// </summary>
    public class GDObjectPool<T> where T : class
    {
        protected List<T> m_available;
        protected HashSet<T> m_used;

        public GDObjectPool(int capacity)
        {
            m_available = new List<T>(capacity);
            m_used = new HashSet<T>();
        }

        /// <summary>
        /// Puts a new item in the pool, available.
        /// </summary>
        public void Add(T item)
        {
            m_available.Add(item);
        }

        /// <summary>
        /// Moves the last available item to the used ones and gives it, or null when all are used.
        /// </summary>
        public T GetAvailableObject()
        {
            int count = m_available.Count;
            if (count == 0)
            {
                return null;
            }
            T item = m_available[count - 1];
            m_available.RemoveAt(count - 1);
            m_used.Add(item);
            return item;
        }

        /// <summary>
        /// Makes a used item available again; an item that is not in use is left alone.
        /// </summary>
        public void ReleaseObject(T item)
        {
            if (m_used.Remove(item))
            {
                m_available.Add(item);
            }
        }
    }
}
