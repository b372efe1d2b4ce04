using UnityEngine;

namespace Engine
{
    /// <summary>
    /// The game module that runs the game's states: the front end, then the level when a game
    /// starts, and back, with the loading page shown on the way. It keeps the match setup (the
    /// level loading context) for the session: a launcher fills it and asks for the game; a level
    /// left with the next one to load goes straight on to it.
    /// </summary>
    public class GameStateManager : MonoBehaviour
    {
        /// <summary>
        /// Why a level was left.
        /// </summary>
        public enum Error
        {
            Finished,
            Quit,
        }

        private static GameStateManager s_instance = null;

        private GameStateFrontend m_frontendState;
        private Gameplay.GameStateLevel m_levelState;
        private GameState m_currentState;
        private LevelLoadingContext m_levelLoadingContext;

        public static GameStateManager Instance()
        {
            return s_instance;
        }

        public GameState GetCurrentGameState()
        {
            return m_currentState;
        }

        public bool InGame
        {
            get { return m_currentState.InGame(); }
        }

        public Error LastExitReason { get; private set; }

        /// <summary>
        /// The UI flow the front end runs once the level is left.
        /// </summary>
        public global::UI.UiServer.EFlow FlowId { get; set; }

        public void TriggerToGame()
        {
            m_levelLoadingContext.LoadingToLevel = true;
            ChangeState(m_levelState);
        }

        /// <summary>
        /// Raised with the reason once a level has been left for the front end.
        /// </summary>
        public event System.Action<Error> OnLevelLeft;

        /// <summary>
        /// Leaves the level for the front end, and the network game with it (a quit tells the
        /// others).
        /// </summary>
        public void TriggerFromGame(Error reason)
        {
            LastExitReason = reason;
            m_levelLoadingContext.LoadingToLevel = false;
            bool inLevel = m_currentState == m_levelState;
            ChangeState(m_frontendState);
            Multiplayer.MMNetworkManager network = GetComponent<Multiplayer.MMNetworkManager>();
            if (network != null)
            {
                network.LeaveGame(reason == Error.Quit);
            }
            if (inLevel && OnLevelLeft != null)
            {
                OnLevelLeft(reason);
            }
        }

        void Awake()
        {
            s_instance = this;
            m_frontendState = new GameStateFrontend();
            m_levelState = new Gameplay.GameStateLevel();
            m_currentState = m_frontendState;
            m_currentState.Activate();
            m_levelLoadingContext = new LevelLoadingContext();
            m_levelLoadingContext.Initialise();
        }

        /// <summary>
        /// Back in the front end with the next level to load, goes on to the game.
        /// </summary>
        void Update()
        {
            if (m_currentState == m_frontendState && m_levelLoadingContext.LoadNext)
            {
                m_levelLoadingContext.LoadNext = false;
                TriggerToGame();
            }
            m_currentState.Update();
        }

        void OnDestroy()
        {
            m_levelLoadingContext.OnDestroy();
            if (s_instance == this)
            {
                s_instance = null;
            }
        }

        private void ChangeState(GameState state)
        {
            if (state == m_currentState)
            {
                return;
            }
            m_currentState.Deactivate();
            m_currentState = state;
            UI.MenuSystem.Instance().Forward(global::UI.MP_Loading.c_pageId);
            m_currentState.Activate();
        }
    }
}
