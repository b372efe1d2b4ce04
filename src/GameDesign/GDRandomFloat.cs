using System;
using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// A value drawn at random between a minimum and a maximum each time it is read.
    /// </summary>
    [Serializable]
    public class GDRandomFloat
    {
        [SerializeField]
        private float m_min;
        [SerializeField]
        private float m_max;

        public GDRandomFloat(float min, float max)
        {
            m_min = min;
            m_max = max;
        }

        /// <summary>
        /// A new draw from [min, max] (the minimum when both are equal).
        /// </summary>
        public float GetValue()
        {
            return UnityEngine.Random.Range(m_min, m_max);
        }
    }
}
