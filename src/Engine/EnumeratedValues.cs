using System;

namespace Engine
{
    /// <summary>
    /// One value per member of an enum, made by the subclass for each member's index (the enum's
    /// values must run from 0 without gaps).
    /// </summary>
    [Serializable]
    public abstract class EnumeratedValues<TEnum, TValue> where TEnum : struct, Enum
    {
        [UnityEngine.SerializeField]
        private TValue[] m_values;

        protected EnumeratedValues()
        {
            m_values = new TValue[Enum.GetValues(typeof(TEnum)).Length];
            for (int i = 0; i < m_values.Length; ++i)
            {
                m_values[i] = CreateValue(i);
            }
        }

        /// <summary>
        /// The value a member starts with.
        /// </summary>
        protected abstract TValue CreateValue(int enumIndex);
    }
}
