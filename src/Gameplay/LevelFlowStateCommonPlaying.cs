namespace Gameplay
{
    /// <summary>
    /// Play under the match's time limit (none when the limit is 0). When time is up the host
    /// finishes the match, unless the score is tied: overtime then extends the limit by the
    /// mode's overtime duration, after which the match finishes.
    /// </summary>
    public class LevelFlowStateCommonPlaying : LevelFlowState
    {
        private readonly LevelFlowDefault m_defaultFlow;
        private LevelEndConditionTime m_endCondition;

        public LevelFlowStateCommonPlaying(LevelFlowDefault levelFlow) : base(levelFlow)
        {
            m_defaultFlow = levelFlow;
        }

        public LevelEndConditionTime EndCondition { get { return m_endCondition; } }

        public override void OnEnter(NetworkUtils.Reader activationParameters)
        {
            m_endCondition = new LevelEndConditionTime(LevelLoadingContext.Instance().TimeLimit);
        }

        public override void OnUpdate()
        {
            if (!IsHost || !m_endCondition.CheckRaceEndCondition())
            {
                return;
            }
            if (!m_levelFlow.OvertimeActive && m_defaultFlow.IsScoreTied())
            {
                m_levelFlow.ActivateOvertime();
            }
            else
            {
                m_levelFlow.RequestFinish();
            }
        }
    }
}
