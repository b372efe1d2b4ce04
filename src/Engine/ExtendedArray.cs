using System;

namespace Engine
{
    /// <summary>
    /// A serialisable array of a fixed length, made with its size.
    /// </summary>
    [Serializable]
    public class ExtendedArray<T>
    {
        [UnityEngine.SerializeField]
        private T[] m_array;

        public ExtendedArray(int size)
        {
            m_array = new T[size];
        }

        public int Length
        {
            get { return m_array.Length; }
        }

        public T this[int index]
        {
            get { return m_array[index]; }
            set { m_array[index] = value; }
        }
    }
}
