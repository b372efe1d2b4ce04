using System;
using UnityEngine;

namespace Engine
{
    /// <summary>
    /// How a camera blends from one logic to the next: the weight of the next logic at each point
    /// of the blend. Linear unless a subclass shapes it.
    /// </summary>
    [Serializable]
    public class CameraTransition
    {
        [SerializeField]
        private string m_name;

        public CameraTransition(string name)
        {
            m_name = name;
        }

        public string Name { get { return m_name; } }

        /// <summary>
        /// The weight of the next logic (0..1) when the given share of the blend (0..1) is done.
        /// </summary>
        public virtual float Evaluate(float progress)
        {
            return Mathf.Clamp01(progress);
        }
    }
}
