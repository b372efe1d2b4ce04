namespace GameDesign
{
    /// <summary>
    /// A state of an entrant's player flow.
    /// </summary>
    public class PlayerFlowState
    {
        protected PlayerFlow m_playerFlow;

        public PlayerFlowState(PlayerFlow playerFlow)
        {
            m_playerFlow = playerFlow;
        }

        public virtual void OnEnter()
        {
        }

        public virtual void OnLeave()
        {
        }
    }
}
