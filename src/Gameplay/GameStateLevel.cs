using System;
using Engine;

namespace Gameplay
{
    /// <summary>
    /// The game state of a level being played. Activating it starts the level: OnAfterStartedActivating
    /// is raised at once, and the level is fully active from the state's next update. It can be
    /// paused; leaving the level unpauses it.
    /// </summary>
    public class GameStateLevel : GameState
    {
        private static GameStateLevel s_instance = null;

        private bool m_activating;
        private bool m_fullyActive;
        private bool m_paused;

        /// <summary>
        /// Raised with the new pause state when the game is paused or unpaused.
        /// </summary>
        public event Action<bool> OnGamePauseStateChanged;

        /// <summary>
        /// Raised when the level starts activating.
        /// </summary>
        public event Action OnAfterStartedActivating;

        /// <summary>
        /// The level state made last (the game state manager makes one for the session).
        /// </summary>
        public GameStateLevel()
        {
            s_instance = this;
        }

        public static GameStateLevel Instance()
        {
            return s_instance;
        }

        /// <summary>
        /// True once the level has finished activating, until it is left.
        /// </summary>
        public bool IsFullyActive { get { return m_fullyActive; } }

        public override bool InGame()
        {
            return true;
        }

        /// <summary>
        /// Raises OnGamePauseStateChanged when the pause state changes.
        /// </summary>
        public void SetGamePaused(bool paused)
        {
            if (paused == m_paused)
            {
                return;
            }
            m_paused = paused;
            Action<bool> handler = OnGamePauseStateChanged;
            if (handler != null)
            {
                handler(paused);
            }
        }

        public override void Activate()
        {
            m_activating = true;
            m_fullyActive = false;
            Action handler = OnAfterStartedActivating;
            if (handler != null)
            {
                handler();
            }
        }

        public override void Update()
        {
            if (m_activating)
            {
                m_activating = false;
                m_fullyActive = true;
            }
        }

        public override void Deactivate()
        {
            SetGamePaused(false);
            m_activating = false;
            m_fullyActive = false;
        }
    }
}
