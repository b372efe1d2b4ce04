using System.Collections.Generic;
using Player;
using UnityEngine;

namespace Engine.UI
{
    /// <summary>
    /// The game module of the menu pages: the active page and the history of the pages passed
    /// through to reach it, by page id. A move closes the page left (it is deactivated at the next
    /// update) and opens the page reached. Each frame the lead player's input goes to the popup on
    /// show, else to the active page (a page may read the other players itself), which is then
    /// updated.
    /// </summary>
    public class MenuSystem : UiPageSystem
    {
        private const int c_noPage = 0;

        private static MenuSystem s_instance = null;

        private readonly List<int> m_history = new List<int>();
        private readonly List<UiPage> m_leaving = new List<UiPage>();
        private int m_activePage = c_noPage;

        public static MenuSystem Instance()
        {
            return s_instance;
        }

        /// <summary>
        /// The page on show, or null when its id has no page.
        /// </summary>
        public UiPage ActivePage
        {
            get { return GetPageById(m_activePage); }
        }

        /// <summary>
        /// Shows the page; the page shown before goes into the history (the page on show is opened
        /// again).
        /// </summary>
        public void Forward(int pageId)
        {
            int from = m_activePage;
            if (m_activePage != c_noPage && m_activePage != pageId)
            {
                m_history.Add(m_activePage);
            }
            m_activePage = pageId;
            ChangePage(from, pageId, true);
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
            int from = m_activePage;
            m_activePage = m_history[m_history.Count - 1];
            m_history.RemoveAt(m_history.Count - 1);
            ChangePage(from, m_activePage, false);
        }

        /// <summary>
        /// Closes the page on show and shows none, as in a level; Back shows the last page of the
        /// history again.
        /// </summary>
        public void CloseActivePage()
        {
            ChangePage(m_activePage, c_noPage, true);
            m_activePage = c_noPage;
        }

        /// <summary>
        /// Puts the page at the end of the history, so that Back reaches it next.
        /// </summary>
        public void AddPageToHistory(int pageId)
        {
            m_history.Add(pageId);
        }

        public bool GetPageIsActiveOrInHistory(int pageId)
        {
            return m_activePage == pageId || m_history.Contains(pageId);
        }

        void Awake()
        {
            s_instance = this;
        }

        void Update()
        {
            for (int i = 0; i < m_leaving.Count; ++i)
            {
                m_leaving[i].Deactivate();
            }
            m_leaving.Clear();

            UiPage page = ActivePage;
            if (page == null || page.State != UiPage.EState.eState_On)
            {
                return;
            }
            PopupSystem popups = PopupSystem.Instance();
            Persona persona = PersonaManager.Instance() != null ? PersonaManager.Instance().LocalLeadPersona : null;
            if (persona != null)
            {
                if (popups != null && popups.IsPopupOpenOrQueued())
                {
                    popups.HandleInput(persona);
                }
                else
                {
                    page.GameHandleInput(persona);
                }
            }
            if (ActivePage == page)
            {
                page.GameUpdate(new UiTimeDelta(Time.deltaTime));
            }
        }

        void OnDestroy()
        {
            if (s_instance == this)
            {
                s_instance = null;
            }
        }

        /// <summary>
        /// Closes the page left and opens the page reached, telling both the direction.
        /// </summary>
        private void ChangePage(int fromId, int toId, bool forward)
        {
            UiPage from = GetPageById(fromId);
            UiPage to = GetPageById(toId);
            if (from != null)
            {
                from.SetTransitionDirection(forward);
                from.Close(to);
                m_leaving.Add(from);
            }
            if (to != null)
            {
                to.SetTransitionDirection(forward);
                to.Open(from);
                m_leaving.Remove(to);
            }
        }
    }
}
