using System.Collections.Generic;
using UnityEngine;

namespace Engine.UI
{
    /// <summary>
    /// A game module that holds pages by page id (the menus, the overlays).
    /// </summary>
    public abstract class UiPageSystem : MonoBehaviour
    {
        protected readonly Dictionary<int, UiPage> m_pages = new Dictionary<int, UiPage>();

        /// <summary>
        /// Takes the page (hidden until opened) and initialises it.
        /// </summary>
        public void AddPage(UiPage page)
        {
            m_pages[page.GetPageId()] = page;
            page.gameObject.SetActive(false);
            page.Initialise();
        }

        public UiPage GetPageById(int pageId)
        {
            UiPage page;
            return m_pages.TryGetValue(pageId, out page) ? page : null;
        }
    }
}
