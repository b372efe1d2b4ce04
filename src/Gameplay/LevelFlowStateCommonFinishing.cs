/*
 * On entering, this state reports every entrant in the entrant system to the level flow as
 * finished. On each update, only the host checks the state's elapsed time, and it requests the
 * outro once that time reaches the duration.
 */
namespace Gameplay
{
    /// <summary>
    /// Play is over: every entrant has finished; after the state's duration the host starts the
    /// outro.
    /// </summary>
    public class LevelFlowStateCommonFinishing : LevelFlowState
    {
        private readonly float m_duration;

        public LevelFlowStateCommonFinishing(LevelFlow levelFlow, float duration) : base(levelFlow)
        {
            m_duration = duration;
        }

        public override void OnEnter(NetworkUtils.Reader activationParameters)
        {
            EntrantSystem entrants = EntrantSystem.Instance();
            for (int i = 0, count = entrants.GetEntrantCount(); i < count; ++i)
            {
                m_levelFlow.NotifyEntrantFinished(entrants.GetEntrant(i));
            }
        }

        public override void OnUpdate()
        {
            // With a duration of 0, the host's first update requests the outro.
            if (IsHost && m_levelFlow.CurrentStateTime >= m_duration)
            {
                m_levelFlow.RequestStateChange(ELevelFlowState.Outro);
            }
        }
    }
}
