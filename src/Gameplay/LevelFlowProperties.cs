/*
 * Serialized timings for the level flow, stored in one asset loaded on demand under the name Level
 * Flow Properties.
 */
using Engine;
using UnityEngine;

namespace Gameplay
{
    /// <summary>
    /// The timing of the level flow's states: the intro, the start countdown, the finish and the
    /// outro.
    /// </summary>
    [GameAsset(GameAssetLoadType.eLoadOnDemand, FriendlyName = "Level Flow Properties")]
    public class LevelFlowProperties : ScriptableObject
    {
        [SerializeField]
        private IntroSequencePropertiesEntry m_introSequence = new IntroSequencePropertiesEntry();

        [SerializeField, Tooltip("Seconds the start lights count down")]
        private float m_countdownDuration = 3.0f;

        /// <summary>
        /// With the defaults, play ends with 3 seconds of finishing and 5 seconds of outro, 8
        /// seconds in all before the level is left.
        /// </summary>
        [SerializeField, Tooltip("Seconds between the end of play and the outro")]
        private float m_finishingDuration = 3.0f;

        [SerializeField, Tooltip("Seconds the outro lasts before the level is left")]
        private float m_outroDuration = 5.0f;

        public IntroSequencePropertiesEntry IntroSequence { get { return m_introSequence; } }
        public float CountdownDuration { get { return m_countdownDuration; } }
        public float FinishingDuration { get { return m_finishingDuration; } }
        public float OutroDuration { get { return m_outroDuration; } }
    }
}
