/*
 * Base class for the states of a PlayerFlow: it keeps the owning flow for subclasses, and its
 * enter and leave hooks do nothing unless overridden.
 */
namespace GameDesign
{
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
