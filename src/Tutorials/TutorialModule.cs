using Engine;
using Gameplay;
using Player;
using UnityEngine;

namespace Tutorials
{
    /// <summary>
    /// The game module of the tutorial: its settings and the stage the player has reached. The
    /// race stages come before the battle ones. The tutorial is played on this machine: its race,
    /// then once the race is finished its battle; once the battle is finished the lead's tutorial
    /// is complete, and saved.
    /// </summary>
    public class TutorialModule : MonoBehaviour
    {
        /// <summary>
        /// The stages of the tutorial, in the order they are played.
        /// </summary>
        public enum ETutorialStage
        {
            RaceSetup,
            RaceRestart,
            BattleSetup,
            HaveFun,
        }

        private static TutorialModule s_instance = null;

        private ETutorialStage m_currentStage = ETutorialStage.RaceSetup;

        public static TutorialModule Instance()
        {
            return s_instance;
        }

        public TutorialProperties GetProperties()
        {
            return GameAssetSystem.GetAsset<TutorialProperties>();
        }

        public ETutorialStage GetCurrentTutorialStageId()
        {
            return m_currentStage;
        }

        /// <summary>
        /// Moves the tutorial to that stage, as the player clears the one before.
        /// </summary>
        public void SetCurrentTutorialStageId(ETutorialStage stage)
        {
            m_currentStage = stage;
        }

        /// <summary>
        /// Starts the tutorial from its first stage: the tutorial race, under the time limit of the
        /// tutorial race's mode (a tutorial race keeps the time limit the match setup holds).
        /// </summary>
        public void StartTutorial()
        {
            m_currentStage = ETutorialStage.RaceSetup;
            LevelLoadingContext context = LevelLoadingContext.Instance();
            context.StartSkirmishLobby();
            context.TimeLimit = ((GameModeRaceProperties)GameAssetSystem.GetAsset<GameModeSpecificProperties>().GetProperties(EGameMode.TutorialRace)).DefaultTimeLimit;
            context.LaunchTutorialRaceContext();
        }

        /// <summary>
        /// A tutorial level finished: the race goes on to the battle; the battle completes the
        /// tutorial.
        /// </summary>
        private void OnLevelLeft(GameStateManager.Error reason)
        {
            LevelLoadingContext context = LevelLoadingContext.Instance();
            if (reason != GameStateManager.Error.Finished || context.LobbyType != ELobbyType.Tutorial)
            {
                return;
            }
            if (m_currentStage < ETutorialStage.BattleSetup)
            {
                m_currentStage = ETutorialStage.BattleSetup;
                context.LaunchTutorialBattleContext(true);
            }
            else
            {
                Persona lead = PersonaManager.Instance().LocalLeadPersona;
                lead.GetDAO<DAOPlayerProgression>().TutorialComplete = true;
                lead.TriggerCloudSave();
                context.StopSkirmishLobby();
            }
        }

        void Awake()
        {
            s_instance = this;
        }

        void Start()
        {
            GameStateManager.Instance().OnLevelLeft += OnLevelLeft;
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
