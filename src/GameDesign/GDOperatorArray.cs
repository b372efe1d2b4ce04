/*
 * Chains GDOperator steps over a single float, each equation feeding the next.
 */
using System;
using Engine;

namespace GameDesign
{
    /// <summary>
    /// Equations applied to a value one after the other.
    /// </summary>
    [Serializable]
    public class GDOperatorArray : ExtendedArray<GDOperatorArray.Equation>
    {
        [Serializable]
        public class Equation
        {
            public GDOperatorType m_operator;
            public float m_value;
        }

        public GDOperatorArray(int size) : base(size)
        {
        }

        public float Perform(float value)
        {
            for (int i = 0; i < Length; ++i)
            {
                if (this[i] != null)
                {
                    // Steps run left to right with no precedence: Add 2 then Multiply 3 turns 1
                    // into 9, and the reverse order gives 5. Null entries are skipped, and an
                    // empty array returns the value unchanged.
                    value = GDOperator.Perform(this[i].m_operator, value, this[i].m_value);
                }
            }
            return value;
        }
    }
}
