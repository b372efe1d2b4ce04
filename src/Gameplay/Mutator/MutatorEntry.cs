using System;

namespace Gameplay.Mutator
{
    /// <summary>
    /// One rule override: which rule and its value.
    /// </summary>
    [Serializable]
    public class MutatorEntry
    {
        public MutatorType m_type;
        public float m_value;
    }
}
