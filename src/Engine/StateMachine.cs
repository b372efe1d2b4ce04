using System.Collections.Generic;

namespace Engine
{
    /// <summary>
    /// States known by id and the transitions between them. Each update runs the current state,
    /// then takes the transition out of it whose condition holds with the highest priority (the
    /// first added on a tie); the new state gets the time its predecessor left over.
    /// </summary>
    public class StateMachine
    {
        /// <summary>
        /// True when the transition may be taken; the priority ranks it against others that may.
        /// </summary>
        public delegate bool TransitionCondition(StateMachine sender, out int priority);

        private class Transition
        {
            public int From;
            public int To;
            public TransitionCondition Condition;
        }

        private readonly Dictionary<int, StateMachineState> m_states = new Dictionary<int, StateMachineState>();
        private readonly List<Transition> m_transitions = new List<Transition>();
        private int m_currentState = -1;

        /// <summary>
        /// The id of the current state; -1 before the machine starts.
        /// </summary>
        public int CurrentState { get { return m_currentState; } }

        public void AddState(int stateId, StateMachineState state)
        {
            m_states[stateId] = state;
        }

        public void AddTransition(int fromState, int toState, TransitionCondition condition)
        {
            Transition transition = new Transition();
            transition.From = fromState;
            transition.To = toState;
            transition.Condition = condition;
            m_transitions.Add(transition);
        }

        /// <summary>
        /// Enters the first state.
        /// </summary>
        public void Start(int stateId)
        {
            m_currentState = stateId;
            m_states[stateId].OnEnter(-1);
        }

        public void Update(float timeStep)
        {
            if (m_currentState < 0)
            {
                return;
            }
            float leftOver = m_states[m_currentState].Update(timeStep);
            Transition chosen = null;
            int chosenPriority = 0;
            for (int i = 0; i < m_transitions.Count; ++i)
            {
                Transition transition = m_transitions[i];
                int priority;
                if (transition.From == m_currentState && transition.Condition(this, out priority) && (chosen == null || priority > chosenPriority))
                {
                    chosen = transition;
                    chosenPriority = priority;
                }
            }
            if (chosen == null)
            {
                return;
            }
            int previous = m_currentState;
            m_currentState = chosen.To;
            StateMachineState next = m_states[m_currentState];
            next.OnEnter(previous);
            if (leftOver > 0f)
            {
                next.Update(leftOver);
            }
        }
    }
}
