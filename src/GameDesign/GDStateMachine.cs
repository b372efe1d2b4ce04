using System;
using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// The states of a contraption's state machine; the first is the one it starts in.
    /// </summary>
    [Serializable]
    public class GDStateMachine
    {
        [SerializeField]
        private GDStateMachineState[] m_states = new GDStateMachineState[0];

        public int Length { get { return m_states.Length; } }

        public GDStateMachineState this[int index] { get { return m_states[index]; } }

        /// <summary>
        /// The index of the state with that name hash, or -1.
        /// </summary>
        public int FindState(int nameHash)
        {
            for (int i = 0; i < m_states.Length; ++i)
            {
                if (m_states[i].NameHash == nameHash)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
