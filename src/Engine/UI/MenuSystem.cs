using System.Collections.Generic;
using UnityEngine;

namespace Engine.UI
{
    /// <summary>
    /// The game module of the menu pages: the active page and the history of the pages passed
    /// through to reach it, by page id.
    /// </summary>
    public class MenuSystem : MonoBehaviour
    {
        private const int c_noPage = 0;

        private static MenuSystem s_instance = null;

        private readonly List<int> m_history = new List<int>();
        private int m_activePage = c_noPage;

        public static MenuSystem Instance()
        {
            return s_instance;
        }

        /// <summary>
        /// Shows the page; the page shown before goes into the history.
        /// </summary>
        public void Forward(int pageId)
        {
            if (m_activePage != c_noPage)
            {
                m_history.Add(m_activePage);
            }
            m_activePage = pageId;
        }

        /// <summary>
        /// Shows the last page of the history again and takes it out; with no history nothing
        /// changes.
        /// </summary>
        public void Back()
        {
            if (m_history.Count == 0)
            {
                return;
            }
            m_activePage = m_history[m_history.Count - 1];
            m_history.RemoveAt(m_history.Count - 1);
        }

        public bool GetPageIsActiveOrInHistory(int pageId)
        {
            return m_activePage == pageId || m_history.Contains(pageId);
        }

        void Awake()
        {
            s_instance = this;
        }

        void OnDestroy()
        {
            if (s_instance == this)
            {
                s_instance = null;
            }
        }
    }
}
