using System;

namespace Engine
{
    /// <summary>
    /// One value per member of an enum (its values must run from 0 without gaps), indexed by the
    /// member's value; a new instance fills every slot through <see cref="CreateInstance"/>.
    /// </summary>
    [Serializable]
    public class EnumeratedProperties<TEnum, TValue> where TEnum : struct, Enum
    {
        [UnityEngine.SerializeField]
        private TValue[] m_values = new TValue[Enum.GetValues(typeof(TEnum)).Length];

        public EnumeratedProperties()
        {
            for (int i = 0; i < m_values.Length; ++i)
            {
                m_values[i] = CreateInstance(i);
            }
        }

        public int Count { get { return m_values.Length; } }

        public TValue this[int index]
        {
            get { return m_values[index]; }
            set { m_values[index] = value; }
        }

        /// <summary>
        /// The value a new instance holds in the slot of that member; the default value unless a
        /// subclass makes one.
        /// </summary>
        protected virtual TValue CreateInstance(int enumIndex)
        {
            return default(TValue);
        }
    }
}
