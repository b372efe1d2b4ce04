using Engine.Common;
using Gameplay;

namespace GameDesign
{
    /// <summary>
    /// An entrant's flow through the level: each frame it picks its state from the level flow's
    /// state (and what happens to the entrant), entering and leaving the state objects it has.
    /// </summary>
    public abstract class PlayerFlow
    {
        protected readonly GDPlayerFlowComponent m_component;

        private readonly PlayerFlowState[] m_states = new PlayerFlowState[EnumUtils.Count<EPlayerFlowState>()];
        private EPlayerFlowState m_currentState = EPlayerFlowState.Waiting;

        protected PlayerFlow(GDPlayerFlowComponent component)
        {
            m_component = component;
        }

        public EPlayerFlowState CurrentState { get { return m_currentState; } }

        public GDEntrantObject Entrant { get { return m_component.Entrant; } }

        /// <summary>
        /// The object of the state; null for a state without one.
        /// </summary>
        public PlayerFlowState GetState(EPlayerFlowState stateId)
        {
            return m_states[(int)stateId];
        }

        /// <summary>
        /// Called each frame by the entrant's player flow component.
        /// </summary>
        public virtual void Update()
        {
            LevelFlow levelFlow = LevelFlow.Instance();
            ChangeState(SelectState(levelFlow != null ? levelFlow.CurrentState : ELevelFlowState.Invalid));
        }

        /// <summary>
        /// The state the entrant is in while the level is in that state.
        /// </summary>
        protected abstract EPlayerFlowState SelectState(ELevelFlowState levelState);

        protected void RegisterState(EPlayerFlowState stateId, PlayerFlowState state)
        {
            m_states[(int)stateId] = state;
        }

        private void ChangeState(EPlayerFlowState newState)
        {
            if (newState == m_currentState)
            {
                return;
            }
            PlayerFlowState left = m_states[(int)m_currentState];
            if (left != null)
            {
                left.OnLeave();
            }
            m_currentState = newState;
            PlayerFlowState entered = m_states[(int)newState];
            if (entered != null)
            {
                entered.OnEnter();
            }
        }
    }
}
