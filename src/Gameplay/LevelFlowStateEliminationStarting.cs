namespace Gameplay
{
    /// <summary>
    /// The countdown of an elimination round. The host sends the round's number with the change
    /// (none for the first round, after the intro); later rounds count down for the mode's round
    /// restart duration.
    /// </summary>
    public class LevelFlowStateEliminationStarting : LevelFlowStateCommonStarting
    {
        private readonly LevelFlowElimination m_eliminationFlow;
        private readonly float m_firstRoundDuration;

        public LevelFlowStateEliminationStarting(LevelFlowElimination levelFlow, float duration) : base(levelFlow, duration)
        {
            m_eliminationFlow = levelFlow;
            m_firstRoundDuration = duration;
        }

        public override void OnEnter(NetworkUtils.Reader activationParameters)
        {
            int roundNumber = activationParameters != null ? activationParameters.ReadInt32() : 1;
            Duration = roundNumber > 1 ? m_eliminationFlow.EliminationProperties.RoundRestartDuration : m_firstRoundDuration;
            m_eliminationFlow.StartRound(roundNumber);
        }
    }
}
