using Engine.Audio;
using Player;
using UnityEngine;

namespace Engine.UI
{
    /// <summary>
    /// A button: pressing A on it runs the handler of its page that its view names, or opens the
    /// page that its view names.
    /// </summary>
    public class UiButton : UiSelectable
    {
        /// <summary>
        /// The badge shown on the button when something new waits behind it.
        /// </summary>
        [ShowInUiEditor]
        public GameObject m_notification;

        /// <summary>
        /// The name of the page's [UiActionable] handler the button runs.
        /// </summary>
        public string m_actionName = string.Empty;

        /// <summary>
        /// The id of the menu page the button opens when it names no handler; 0 for none.
        /// </summary>
        public int m_forwardPageId;

        public SoundEventDescription m_pressAudio = new SoundEventDescription();

        private SoundEvent m_pressSoundEvent;

        public void SetNotification(bool show)
        {
            if (m_notification != null && m_notification.activeSelf != show)
            {
                m_notification.SetActive(show);
            }
        }

        /// <summary>
        /// Plays the press sound (made the first time).
        /// </summary>
        public void TriggerPressAudio()
        {
            if (m_pressSoundEvent == null)
            {
                m_pressSoundEvent = UiAudio.CreateUISoundEvent(m_pressAudio);
            }
            m_pressSoundEvent.Play();
        }

        public override bool _HandleInput(Persona persona)
        {
            if (interactable && UiInput.WasPressed(persona, UiInput.EInputType.A))
            {
                Press();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs the button's handler, or opens its page.
        /// </summary>
        public virtual void Press()
        {
            UiPage page = GetOwnerPage();
            if (page != null && !string.IsNullOrEmpty(m_actionName))
            {
                page.InvokeAction(m_actionName);
            }
            else if (m_forwardPageId != 0)
            {
                MenuSystem.Instance().Forward(m_forwardPageId);
            }
        }
    }
}
