using System;
using Engine;
using UnityEngine;

namespace Tutorials
{
    /// <summary>
    /// The tutorial's settings: the track of its race, the arena of its battle and the settings of
    /// each stage.
    /// </summary>
    [GameAsset(GameAssetLoadType.eLoadOnDemand, FriendlyName = "Tutorial Properties")]
    public class TutorialProperties : ScriptableObject
    {
        [Serializable]
        public class StageProperties : EnumeratedProperties<TutorialModule.ETutorialStage, TutorialStageProperties>
        {
        }

        [SerializeField, Tooltip("The level of the tutorial race")]
        private string m_raceTrack;

        [SerializeField, Tooltip("The level of the tutorial battle")]
        private string m_battleArena;

        [SerializeField]
        private StageProperties m_stages = new StageProperties();

        public string RaceTrack { get { return m_raceTrack; } }
        public string BattleArena { get { return m_battleArena; } }

        /// <summary>
        /// The settings of that stage; null for a stage without any.
        /// </summary>
        public TutorialStageProperties GetStageProperties(TutorialModule.ETutorialStage stage)
        {
            return m_stages[(int)stage];
        }
    }
}
