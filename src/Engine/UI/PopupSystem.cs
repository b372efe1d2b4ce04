using System.Collections.Generic;
using Player;
using UnityEngine;

namespace Engine.UI
{
    /// <summary>
    /// The game module that shows popups one at a time: a triggered popup waits in the queue until
    /// those before it close. The popup shown has a title and a body text, set from its trigger's
    /// keys when it opens and refreshed each frame through its contents callback. The popup shown
    /// takes the players' input: its buttons run handlers of the menu page by name.
    /// </summary>
    public class PopupSystem : PopupSubsystem
    {
        private static PopupSystem s_instance = null;

        [SerializeField]
        private PopupTrigger m_inactivityWarningTrigger = new PopupTrigger("lng_popup_inactivity_title", "lng_popup_inactivity_warning_body");

        [SerializeField]
        private PopupTrigger m_inactivityKickedTrigger = new PopupTrigger("lng_popup_inactivity_title", "lng_popup_inactivity_kicked_body");

        private readonly List<PopupData> m_queue = new List<PopupData>();
        private UiText m_title;
        private UiText m_body;

        public static PopupSystem Instance()
        {
            return s_instance;
        }

        /// <summary>
        /// Queues the popup for the page (it opens at once when none is shown).
        /// </summary>
        public static void Trigger(PopupData data, UiPage page = null)
        {
            data.Page = page;
            s_instance.m_queue.Add(data);
            if (s_instance.m_queue.Count == 1)
            {
                s_instance.Open(data);
            }
        }

        public static void Trigger(PopupTrigger trigger, UiPage page = null)
        {
            Trigger(new PopupData(trigger), page);
        }

        /// <summary>
        /// An error popup of that size: its title, and the body text of the error, without buttons.
        /// </summary>
        public static PopupData GetError(EPopupSize size, EErrorId errorId)
        {
            PopupData data = new PopupData(new PopupTrigger("lng_error_title", "lng_error_" + errorId));
            data.Size = size;
            return data;
        }

        /// <summary>
        /// A popup button's handler that only closes the popup shown.
        /// </summary>
        public static void OnSimpleCancel()
        {
            s_instance.Close(s_instance.OpenPopup);
        }

        public PopupTrigger InactivityWarningTrigger { get { return m_inactivityWarningTrigger; } }
        public PopupTrigger InactivityKickedTrigger { get { return m_inactivityKickedTrigger; } }

        /// <summary>
        /// The popup shown; null when none.
        /// </summary>
        public PopupData OpenPopup { get { return m_queue.Count > 0 ? m_queue[0] : null; } }

        public UiText Title { get { return m_title; } }
        public UiText Body { get { return m_body; } }

        /// <summary>
        /// True when a popup of the trigger is shown or queued; without a trigger, any popup.
        /// </summary>
        public bool IsPopupOpenOrQueued(PopupTrigger trigger = null)
        {
            return trigger == null ? m_queue.Count > 0 : m_queue.Exists(data => data.Trigger == trigger);
        }

        /// <summary>
        /// Back at the title every popup goes, shown or queued.
        /// </summary>
        public void TriggerCloseOnEnterPressStart()
        {
            while (m_queue.Count > 0)
            {
                Close(m_queue[m_queue.Count - 1]);
            }
        }

        /// <summary>
        /// Takes the popup away, shown or queued (nothing when already gone); the next one opens.
        /// </summary>
        public void Close(PopupData data)
        {
            PopupData open = OpenPopup;
            m_queue.Remove(data);
            if (open != null && open == data)
            {
                if (open.ContentsCallback != null)
                {
                    open.ContentsCallback(m_title, m_body, true);
                }
                if (m_queue.Count > 0)
                {
                    Open(m_queue[0]);
                }
            }
        }

        /// <summary>
        /// The persona's input to the popup shown: the first button whose input was given runs,
        /// a code handler, else the page's handler of its name, then the popup closes; B closes an exitable popup.
        /// </summary>
        public void HandleInput(Persona persona)
        {
            PopupData popup = OpenPopup;
            if (popup == null)
            {
                return;
            }
            for (int i = 0; i < popup.ButtonCount; ++i)
            {
                PopupTrigger.Button button = popup.GetButton(i);
                if (UiInput.WasPressed(persona, button.m_input))
                {
                    UiPage page = popup.Page != null ? popup.Page : (MenuSystem.Instance() != null ? MenuSystem.Instance().ActivePage : null);
                    if (popup.GetCallback(i) != null)
                    {
                        popup.GetCallback(i)();
                    }
                    else if (page != null && !string.IsNullOrEmpty(button.m_actionName))
                    {
                        page.InvokeAction(button.m_actionName);
                    }
                    Close(popup);
                    return;
                }
            }
            if ((popup.Flags & PopupData.EFlags.Exitable) != 0 && UiInput.WasPressed(persona, UiInput.EInputType.B))
            {
                Close(popup);
            }
        }

        /// <summary>
        /// Closes the popups of that trigger, shown or queued; the next one in the queue opens.
        /// </summary>
        public void Remove(PopupTrigger trigger)
        {
            PopupData open = OpenPopup;
            m_queue.RemoveAll(data => data.Trigger == trigger);
            if (open != null && open.Trigger == trigger)
            {
                if (open.ContentsCallback != null)
                {
                    open.ContentsCallback(m_title, m_body, true);
                }
                if (m_queue.Count > 0)
                {
                    Open(m_queue[0]);
                }
            }
        }

        private void Open(PopupData data)
        {
            m_title.rawText = data.Trigger.TitleKey;
            m_title.SetTranslation(Localisation.GetTranslation(data.Trigger.TitleKey), true);
            m_body.rawText = data.Trigger.BodyKey;
            m_body.SetTranslation(Localisation.GetTranslation(data.Trigger.BodyKey), true);
            Refresh();
        }

        private void Refresh()
        {
            PopupData open = OpenPopup;
            if (open != null && open.ContentsCallback != null)
            {
                open.ContentsCallback(m_title, m_body, false);
            }
        }

        void Awake()
        {
            s_instance = this;
            GameObject texts = new GameObject("PopupTexts");
            texts.transform.SetParent(transform);
            m_title = texts.AddComponent<UiText>();
            m_body = texts.AddComponent<UiText>();
        }

        void Update()
        {
            Refresh();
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
