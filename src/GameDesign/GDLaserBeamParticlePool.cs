using Engine;
using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// The particles along a laser beam (which runs along its object's local Z from 0 to 1): spaced
    /// evenly and flowing from the muzzle to the beam's end; placed before each render. Enough are
    /// kept for a beam of the laser's full range.
    /// </summary>
    public class GDLaserBeamParticlePool
    {
        private readonly Transform m_transform;
        private readonly GDLaserBeamParticleData m_settings;
        private readonly Vector3[] m_positions;
        private int m_count;

        /// <summary>
        /// The render data is not needed to place the particles.
        /// </summary>
        public GDLaserBeamParticlePool(GameObject gameObject, GDLaserGameplayData gameplayData, GDLaserRenderData renderData, GDLaserBeamParticleData settings)
        {
            m_transform = gameObject.transform;
            m_settings = settings;
            int capacity = settings.Spacing > 0.0f && gameplayData.Range > 0.0f ? (int)(gameplayData.Range / settings.Spacing) + 1 : 0;
            m_positions = new Vector3[capacity];
        }

        /// <summary>
        /// The world positions of the particles; the first <see cref="Count"/> are shown.
        /// </summary>
        public Vector3[] Positions { get { return m_positions; } }
        public int Count { get { return m_count; } }

        /// <summary>
        /// Places the particles along the beam as it is now, moved on by the game time.
        /// </summary>
        public void PrepareRender()
        {
            m_count = 0;
            float spacing = m_settings.Spacing;
            if (spacing <= 0.0f)
            {
                return;
            }
            Vector3 start = m_transform.position;
            Vector3 beam = m_transform.TransformPoint(Vector3.forward) - start;
            float length = beam.magnitude;
            if (length <= 0.0f)
            {
                return;
            }
            Vector3 direction = beam / length;
            float offset = ((float)((GameTime.Time * m_settings.Speed) % spacing)).Mod(spacing);
            for (float distance = offset; distance <= length && m_count < m_positions.Length; distance += spacing)
            {
                m_positions[m_count] = start + direction * distance;
                ++m_count;
            }
        }

        /// <summary>
        /// No particle is shown any more.
        /// </summary>
        public void OnDestroy()
        {
            m_count = 0;
        }
    }
}
