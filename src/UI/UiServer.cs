namespace UI
{
    /// <summary>
    /// The front end's server of online flows (sign-in, checks of the online session).
    /// </summary>
    public class UiServer
    {
        // Multiplayer: the automatic quit of a network game.
        private static UiServer s_instance = null;
        private AutoQuitReason m_autoQuitReason = AutoQuitReason.eNone;

        /// <summary>
        /// Why a network game was quit without the player asking.
        /// </summary>
        public enum AutoQuitReason
        {
            eNone,
            eGameHostHasQuit,
            eFEGroupLeadHasQuit,
        }

        /// <summary>
        /// The front end's server, made on first use.
        /// </summary>
        public static UiServer Instance()
        {
            if (s_instance == null)
            {
                s_instance = new UiServer();
            }
            return s_instance;
        }

        /// <summary>
        /// The reason of the last automatic quit, for the front end to tell the player; eNone when
        /// there was none.
        /// </summary>
        public AutoQuitReason PendingAutoQuitReason { get { return m_autoQuitReason; } }

        /// <summary>
        /// The network game ends without the player asking (the host or the group's leader quit):
        /// the reason is kept for the front end, and a level being played is left for it.
        /// </summary>
        public void TriggerNetworkAutoQuitGame(AutoQuitReason reason)
        {
            m_autoQuitReason = reason;
            Engine.GameStateManager states = Engine.GameStateManager.Instance();
            if (states != null && states.GetCurrentGameState() is Gameplay.GameStateLevel)
            {
                states.TriggerFromGame(Engine.GameStateManager.Error.Quit);
            }
        }

        /// <summary>
        /// The flows the server runs.
        /// </summary>
        public enum EFlow
        {
            None,
            SilentCheck,
        }
    }
}
