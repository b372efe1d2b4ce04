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
        }

        /// <summary>
        /// Fills the popup's title and body; transitioningOff is true as the popup closes.
        /// </summary>
        public delegate void ContentsDelegate(UiText title, UiText body, bool transitioningOff);

        private readonly PopupTrigger m_trigger;

        /// <summary>
        /// The trigger's popup, with the trigger's flags.
        /// </summary>
        public PopupData(PopupTrigger trigger)
        {
            m_trigger = trigger;
            Flags = trigger.m_flags;
        }

        /// <summary>
        /// The trigger's buttons.
        /// </summary>
        public int ButtonCount
        {
            get { return m_trigger.m_buttons.Count; }
        }

        public PopupTrigger.Button GetButton(int index)
        {
            return m_trigger.m_buttons[index];
        }

        public PopupTrigger Trigger { get { return m_trigger; } }

        public ContentsDelegate ContentsCallback { get; set; }

        public EFlags Flags { get; set; }
    }
}
