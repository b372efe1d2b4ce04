using System;

namespace Engine
{
    /// <summary>
    /// One value per member of an enum (its values must run from 0 without gaps), indexed by the
    /// member's value; a new instance holds the default value in every slot.
    /// </summary>
    [Serializable]
    public class EnumeratedProperties<TEnum, TValue> where TEnum : struct, Enum
    {
        [UnityEngine.SerializeField]
        private TValue[] m_values = new TValue[Enum.GetValues(typeof(TEnum)).Length];

        public int Count { get { return m_values.Length; } }

        public TValue this[int index]
        {
            get { return m_values[index]; }
            set { m_values[index] = value; }
        }
    }
}
