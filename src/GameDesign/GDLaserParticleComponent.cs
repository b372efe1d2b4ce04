/*
 * Component that owns a GDLaserBeamParticlePool. Initialise builds the pool from gameplay and
 * render data plus the serialized settings, and Unity's render and destroy callbacks are passed on
 * to it.
 */
using GameDesign;
using UnityEngine;

namespace GameDesign
{
    public class GDLaserParticleComponent : MonoBehaviour
    {
        [SerializeField]
        GDLaserBeamParticleData m_settings = new GDLaserBeamParticleData();
        GDLaserBeamParticlePool m_particles;

        public GDLaserBeamParticlePool Particles
        {
            get { return m_particles; }
        }

        /// <summary>
        /// Cleanup is skipped when Initialise never ran, because the pool is only created there.
        /// </summary>
        public void OnDestroy()
        {
            if (m_particles != null)
            {
                m_particles.OnDestroy();
            }
        }

        public void Initialise(GDLaserGameplayData gameplayData, GDLaserRenderData renderData)
        {
            m_particles = new GDLaserBeamParticlePool(gameObject, gameplayData, renderData, m_settings);
        }

        public void OnWillRenderObject()
        {
            if (m_particles != null)
            {
                m_particles.PrepareRender();
            }
        }
    }
}
