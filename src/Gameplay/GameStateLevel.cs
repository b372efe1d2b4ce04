using System;
using System.Collections.Generic;
using Engine;
using UnityEngine.SceneManagement;

namespace Gameplay
{
    /// <summary>
    /// The game state of a level being played. Activating it starts the level: the scene of the
    /// match's level is loaded beside the root and made active, OnAfterStartedActivating is raised,
    /// the entrants are brought in, the level flow of the match's mode is made and the game
    /// subsystems (the inactivity checker, when the boot settings enable it) are initialised; the
    /// level is fully active from the state's next update, which puts the game page in place of the
    /// loading page and starts the flow. Each update runs the subsystems. It can be paused; leaving
    /// the level closes the game page and the pages over it, unpauses it, ends its flow and
    /// subsystems and unloads its scene with what it holds.
    /// </summary>
    public class GameStateLevel : GameState
    {
        private static GameStateLevel s_instance = null;

        private bool m_activating;
        private bool m_fullyActive;
        private bool m_paused;
        private bool m_timeStopped;
        private float m_unpausedTimeScale;
        private string m_levelName;
        private readonly List<GameSubsystem> m_subsystems = new List<GameSubsystem>();

        public event Action<bool> OnGamePauseStateChanged;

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
        /// Raises OnGamePauseStateChanged when the pause state changes. A match that runs on this
        /// machine alone stands (time scale 0) while paused; one with another machine in it goes on.
        /// </summary>
        public void SetGamePaused(bool paused)
        {
            if (paused == m_paused)
            {
                return;
            }
            m_paused = paused;
            if (paused && !LevelLoadingContext.IsNetworkActive)
            {
                m_timeStopped = true;
                m_unpausedTimeScale = UnityEngine.Time.timeScale;
                UnityEngine.Time.timeScale = 0f;
            }
            else if (!paused && m_timeStopped)
            {
                m_timeStopped = false;
                UnityEngine.Time.timeScale = m_unpausedTimeScale;
            }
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
            m_levelName = LevelLoadingContext.Instance().LevelName;
            SceneManager.LoadScene(m_levelName, LoadSceneMode.Additive);
            SceneManager.SetActiveScene(SceneManager.GetSceneByName(m_levelName));
            Action handler = OnAfterStartedActivating;
            if (handler != null)
            {
                handler();
            }
            EntrantSystem.Instance().BringInEntrants();
            LevelFlowSystem.Instance().CreateLevelFlow();
            if (BootConfig.Instance != null && BootConfig.Instance.EnablePlayerInactivity)
            {
                m_subsystems.Add(new InactivityChecker());
            }
            for (int i = 0; i < m_subsystems.Count; ++i)
            {
                m_subsystems[i].Initialise();
            }
        }

        public override void Update()
        {
            if (m_activating)
            {
                m_activating = false;
                m_fullyActive = true;
                Engine.UI.MenuSystem.Instance().CloseActivePage();
                Engine.UI.MenuSystem.Instance().Forward(UI.MP_Game.c_pageId);
                LevelFlowSystem.Instance().StartLevelFlow();
            }
            // A subsystem may leave the level (which ends the subsystems), so the rest are skipped.
            for (int i = 0; i < m_subsystems.Count && m_fullyActive; ++i)
            {
                if ((m_subsystems[i].GetRequiredUpdates() & GameDesign.GDUpdateType.Update) != 0)
                {
                    m_subsystems[i].Update();
                }
            }
        }

        public override void Deactivate()
        {
            // The pages opened over the game page go back to it (which unpauses), then it closes.
            Engine.UI.MenuSystem menus = Engine.UI.MenuSystem.Instance();
            while (menus.ActivePage != null && menus.ActivePage.GetPageId() != UI.MP_Game.c_pageId && menus.GetPageIsActiveOrInHistory(UI.MP_Game.c_pageId))
            {
                menus.Back();
            }
            if (menus.ActivePage is UI.MP_Game)
            {
                menus.CloseActivePage();
            }
            SetGamePaused(false);
            m_activating = false;
            m_fullyActive = false;
            for (int i = 0; i < m_subsystems.Count; ++i)
            {
                m_subsystems[i].OnDestroy();
            }
            m_subsystems.Clear();
            LevelFlowSystem.Instance().DestroyLevelFlow();
            SceneManager.UnloadScene(m_levelName);
        }
    }
}
