using System;
using UnityEngine;

namespace GameDesign
{
    [Serializable]
    public class GDLaserBeamParticleData
    {
        [SerializeField] private float m_spacing = 1.0f;

        /// <summary>
        /// Units per second the particles flow from the muzzle to the beam's end.
        /// </summary>
        [SerializeField] private float m_speed = 10.0f;

        public float Spacing { get { return m_spacing; } }
        public float Speed { get { return m_speed; } }
    }
}
