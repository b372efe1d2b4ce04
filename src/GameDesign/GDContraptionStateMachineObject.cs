namespace GameDesign
{
    /// <summary>
    /// A contraption run by its asset's state machine: it enters the first state when first
    /// activated, and moves between states when told to (SetContraptionStateMachineState actions).
    /// State actions run on the contraption, with the object that changed the state as aggressor.
    /// </summary>
    public class GDContraptionStateMachineObject : GDContraptionObject
    {
        private int m_currentState = -1;

        /// <summary>
        /// The state the machine is in; null before it starts.
        /// </summary>
        public GDStateMachineState CurrentState
        {
            get { return m_currentState >= 0 ? StateMachine[m_currentState] : null; }
        }

        private GDStateMachine StateMachine { get { return ((GDContraptionStateMachine)ContraptionAsset).StateMachine; } }

        /// <summary>
        /// Leaves the current state and enters the one of that name hash; an unknown name changes
        /// nothing.
        /// </summary>
        public void SetStateMachineState(int stateHash, ref GDContext context)
        {
            int state = StateMachine.FindState(stateHash);
            if (state >= 0)
            {
                EnterState(state, context.Self);
            }
        }

        protected override void OnActivated()
        {
            if (m_currentState < 0 && StateMachine.Length > 0)
            {
                EnterState(0, this);
            }
        }

        private void EnterState(int state, GDObject aggressor)
        {
            GDContext context = Context;
            context.CurrentAggressor = aggressor;
            if (m_currentState >= 0)
            {
                StateMachine[m_currentState].OnExit.Execute(ref context);
            }
            m_currentState = state;
            StateMachine[state].OnEnter.Execute(ref context);
        }
    }
}
