using System;
using System.Collections.Generic;
using Player;
using UnityEngine;

namespace Engine.UI
{
    /// <summary>
    /// The game module of the overlay pages. The button prompts they show depend on the device the
    /// player last used; marking them dirty has them redrawn once, at the end of the frame. Each
    /// frame the open overlays take the lead player's input (unless a popup is up; only those
    /// with the focus while one has it) and are updated; an overlay closed is deactivated at the
    /// next update.
    /// </summary>
    public class OverlaySystem : UiPageSystem
    {
        private static OverlaySystem s_instance = null;

        private bool m_promptDirty;

        /// <summary>
        /// Raised when the prompts are redrawn; the pages showing prompts listen to it.
        /// </summary>
        public event Action OnPromptsRefreshed;

        public static OverlaySystem Instance()
        {
            return s_instance;
        }

        public bool IsPageOpen(int pageId)
        {
            UiPage page = GetPageById(pageId);
            return page != null && page.State == UiPage.EState.eState_On;
        }

        public void Open(int pageId)
        {
            UiPage page = GetPageById(pageId);
            if (page != null && page.State != UiPage.EState.eState_On)
            {
                page.SetTransitionDirection(true);
                page.Open(null);
            }
        }

        public void Close(int pageId)
        {
            Close(pageId, null, false);
        }

        public void Close(int pageId, UiPage causativePage, bool force)
        {
            if (IsPageOpen(pageId))
            {
                UiPage page = GetPageById(pageId);
                page.SetTransitionDirection(false);
                page.Close(causativePage, force);
            }
        }

        public void CloseAll()
        {
            foreach (int pageId in new List<int>(m_pages.Keys))
            {
                Close(pageId);
            }
        }

        void Update()
        {
            PopupSystem popups = PopupSystem.Instance();
            PersonaManager personas = PersonaManager.Instance();
            List<UiPage> pages = new List<UiPage>(m_pages.Values);
            bool focused = HasFocusedPage();
            for (int i = 0; i < pages.Count; ++i)
            {
                UiPage page = pages[i];
                if (page.State != UiPage.EState.eState_On)
                {
                    if (page.gameObject.activeSelf)
                    {
                        page.Deactivate();
                    }
                    continue;
                }
                if (personas != null && personas.LocalLeadPersona != null && (popups == null || !popups.IsPopupOpenOrQueued()) && (!focused || HasFocus(page)))
                {
                    page.GameHandleInput(personas.LocalLeadPersona);
                }
                page.GameUpdate(new UiTimeDelta(Time.deltaTime));
            }
        }

        /// <summary>
        /// True while an open overlay holds the focus: only such overlays take the input.
        /// </summary>
        public bool HasFocusedPage()
        {
            foreach (UiPage page in m_pages.Values)
            {
                if (page.State == UiPage.EState.eState_On && HasFocus(page))
                {
                    return true;
                }
            }
            return false;
        }

        private static bool HasFocus(UiPage page)
        {
            OverlayPage overlay = page as OverlayPage;
            return overlay != null && overlay.Focus;
        }

        public void SetPromptDirty()
        {
            m_promptDirty = true;
        }

        void Awake()
        {
            s_instance = this;
        }

        void LateUpdate()
        {
            if (!m_promptDirty)
            {
                return;
            }
            m_promptDirty = false;
            Action handler = OnPromptsRefreshed;
            if (handler != null)
            {
                handler();
            }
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
