using Gameplay.CountdownService;

namespace Gameplay
{
    /// <summary>
    /// The start countdown: the lights count the last three seconds of its duration down to go,
    /// when the host starts play.
    /// </summary>
    public class LevelFlowStateCommonStarting : LevelFlowState, ILevelFlowStateCountdownService
    {
        public LevelFlowStateCommonStarting(LevelFlow levelFlow, float duration) : base(levelFlow)
        {
            Duration = duration;
        }

        /// <summary>
        /// Seconds the countdown lasts.
        /// </summary>
        public float Duration { get; set; }

        public EStartSequenceLights GetCountdownState()
        {
            double remaining = Duration - m_levelFlow.CurrentStateTime;
            if (remaining > 2.0)
            {
                return EStartSequenceLights.Three;
            }
            if (remaining > 1.0)
            {
                return EStartSequenceLights.Two;
            }
            if (remaining > 0.0)
            {
                return EStartSequenceLights.One;
            }
            return EStartSequenceLights.Go;
        }

        public override void OnUpdate()
        {
            if (IsHost && m_levelFlow.CurrentStateTime >= Duration)
            {
                m_levelFlow.RequestStateChange(ELevelFlowState.Playing);
            }
        }
    }
}
