using System.Collections.Generic;

namespace Engine.UI
{
    /// <summary>
    /// A request to show a popup: which popup, how it behaves, its trigger's buttons, and an optional
    /// callback that fills its texts each frame while it is shown (and once more as it closes).
    /// </summary>
    public class PopupData
    {
        [System.Flags]
        public enum EFlags
        {
            None = 0,
            /// <summary>B closes the popup even without a B button.</summary>
            Exitable = 1,
            /// <summary>The pages under the popup take no input while it is up (the menu and
            /// overlay systems hold their input back for every popup).</summary>
            FreezeUi = 32,
        }

        /// <summary>
        /// Fills the popup's title and body; transitioningOff is true as the popup closes.
        /// </summary>
        public delegate void ContentsDelegate(UiText title, UiText body, bool transitioningOff);

        private readonly PopupTrigger m_trigger;
        private readonly List<PopupTrigger.Button> m_buttons;
        private readonly List<SimpleCallback> m_callbacks = new List<SimpleCallback>();

        /// <summary>
        /// The trigger's popup, with the trigger's flags and buttons (and their wired handlers).
        /// </summary>
        public PopupData(PopupTrigger trigger)
        {
            m_trigger = trigger;
            Flags = trigger.m_flags;
            m_buttons = new List<PopupTrigger.Button>(trigger.m_buttons);
            for (int i = 0; i < m_buttons.Count; ++i)
            {
                m_callbacks.Add(m_buttons[i].m_callback);
            }
        }

        /// <summary>
        /// The trigger's buttons, with those set by SetButton.
        /// </summary>
        public int ButtonCount
        {
            get { return m_buttons.Count; }
        }

        public PopupTrigger.Button GetButton(int index)
        {
            return m_buttons[index];
        }

        /// <summary>
        /// The code handler of the button; null for a button that runs a page's handler by name.
        /// </summary>
        public SimpleCallback GetCallback(int index)
        {
            return m_callbacks[index];
        }

        /// <summary>
        /// The button of that index shows the text key, is given by the input and runs the callback.
        /// </summary>
        public void SetButton(int index, string textKey, UiInput.EInputType input, SimpleCallback callback)
        {
            while (m_buttons.Count <= index)
            {
                m_buttons.Add(new PopupTrigger.Button(string.Empty, UiInput.EInputType.A, string.Empty));
                m_callbacks.Add(null);
            }
            m_buttons[index] = new PopupTrigger.Button(textKey, input, string.Empty);
            m_callbacks[index] = callback;
        }

        public void SetFlags(EFlags flags)
        {
            Flags = flags;
        }

        public EPopupSize Size { get; set; }

        /// <summary>
        /// The page whose handlers the buttons run by name; null for the menu page on show.
        /// </summary>
        public UiPage Page { get; set; }

        public PopupTrigger Trigger { get { return m_trigger; } }

        public ContentsDelegate ContentsCallback { get; set; }

        public EFlags Flags { get; set; }
    }
}
