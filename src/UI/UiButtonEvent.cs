using Engine.UI;

namespace UI
{
    /// <summary>
    /// A tile of the play menu: it can be pressed only while what it needs is there (online play
    /// needs the online session, ranked play a running season, the special event an event on
    /// offer), and its sub-buttons (race, battle, elimination) with it. A press action set in code
    /// takes the place of the handler the view names.
    /// </summary>
    public class UiButtonEvent : UiButton
    {
        /// <summary>
        /// What the tile needs to be pressed.
        /// </summary>
        public enum ERequirement
        {
            None,
            Online,
            Season,
            Event,
        }

        public ERequirement m_requirement = ERequirement.None;

        [ShowInUiEditor]
        public UiButton m_buttonRace;

        [ShowInUiEditor]
        public UiButton m_buttonBattle;

        [ShowInUiEditor]
        public UiButton m_buttonElimination;

        /// <summary>
        /// Run on a press in place of the named handler; null for the named handler.
        /// </summary>
        public SimpleCallback OnPressedAction { get; set; }

        /// <summary>
        /// The tile and its sub-buttons can be pressed when what the tile needs is there.
        /// </summary>
        public void Set()
        {
            bool available = IsAvailable();
            interactable = available;
            if (m_buttonRace != null)
            {
                m_buttonRace.interactable = available;
            }
            if (m_buttonBattle != null)
            {
                m_buttonBattle.interactable = available;
            }
            if (m_buttonElimination != null)
            {
                m_buttonElimination.interactable = available;
            }
        }

        /// <summary>
        /// Called each frame: the tile is set again when what it needs came or went.
        /// </summary>
        public void updateEvent()
        {
            if (interactable != IsAvailable())
            {
                Set();
            }
        }

        public override void Press()
        {
            if (OnPressedAction != null)
            {
                OnPressedAction();
            }
            else
            {
                base.Press();
            }
        }

        private bool IsAvailable()
        {
            UiServer server = UiServer.Instance();
            switch (m_requirement)
            {
                case ERequirement.Online:
                    return server.IsOnline();
                case ERequirement.Season:
                    return server.IsOnline() && server.IsSeasonActive();
                case ERequirement.Event:
                    return server.IsOnline() && server.IsEventActive();
                default:
                    return true;
            }
        }
    }
}
