using Engine;

namespace Gameplay
{
    /// <summary>
    /// The match's outro: after the state's duration the level is left, the match finished.
    /// </summary>
    public class LevelFlowStateCommonOutro : LevelFlowState
    {
        private readonly float m_duration;
        private bool m_left;

        public LevelFlowStateCommonOutro(LevelFlow levelFlow, float duration) : base(levelFlow)
        {
            m_duration = duration;
        }

        public override void OnEnter(NetworkUtils.Reader activationParameters)
        {
            m_left = false;
        }

        public override void OnUpdate()
        {
            if (!m_left && m_levelFlow.CurrentStateTime >= m_duration)
            {
                m_left = true;
                GameStateManager.Instance().TriggerFromGame(GameStateManager.Error.Finished);
            }
        }
    }
}
