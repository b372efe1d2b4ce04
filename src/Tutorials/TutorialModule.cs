using Engine;
using UnityEngine;

namespace Tutorials
{
    /// <summary>
    /// The game module of the tutorial: its settings and the stage the player has reached. The
    /// race stages come before the battle ones.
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

        void Awake()
        {
            s_instance = this;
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
