using UnityEngine;

namespace Engine.UI
{
    /// <summary>
    /// The designers' popups that the menu pages trigger by name.
    /// </summary>
    public class PopupSubsystem : MonoBehaviour
    {
        [SerializeField]
        private PopupTrigger m_videoSettingsNulledTrigger = WithOk(new PopupTrigger("lng_popup_keybindings_title", "lng_popup_keybindings_unbound_body"));

        [SerializeField]
        private PopupTrigger m_quitToDesktopTrigger = WithCancelAndQuit(new PopupTrigger("lng_popup_quit_title", "lng_popup_quit_body"));

        /// <summary>
        /// Asks the player to confirm quitting the game: B cancels, A runs the page's OnExitGame.
        /// </summary>
        public PopupTrigger QuitToDesktopTrigger
        {
            get { return m_quitToDesktopTrigger; }
        }

        /// <summary>
        /// Asks the player to bind every key before leaving the key bindings.
        /// </summary>
        public PopupTrigger VideoSettingsNulledTrigger
        {
            get { return m_videoSettingsNulledTrigger; }
        }

        /// <summary>
        /// The trigger with an OK button on A that only closes the popup.
        /// </summary>
        private static PopupTrigger WithOk(PopupTrigger trigger)
        {
            trigger.m_buttons.Add(new PopupTrigger.Button("lng_ok", UiInput.EInputType.A, string.Empty));
            return trigger;
        }

        private static PopupTrigger WithCancelAndQuit(PopupTrigger trigger)
        {
            trigger.m_buttons.Add(new PopupTrigger.Button("lng_cancel", UiInput.EInputType.B, string.Empty));
            trigger.m_buttons.Add(new PopupTrigger.Button("lng_quit", UiInput.EInputType.A, "OnExitGame"));
            return trigger;
        }
    }
}
