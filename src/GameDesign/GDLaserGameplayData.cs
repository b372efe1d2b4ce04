using System;
using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// Designer-tuned settings of a laser: how far its beam reaches and what stops it, and what it
    /// does to the targets it touches.
    /// </summary>
    [Serializable]
    public class GDLaserGameplayData
    {
        [Tooltip("The length of the beam when nothing stops it.")]
        [SerializeField] private float m_range = 50.0f;

        /// <summary>
        /// 0 casts a thin ray; more casts a sphere of that radius along the beam.
        /// </summary>
        [Tooltip("The radius of the beam for collisions. 0 = a ray.")]
        [SerializeField] private float m_radius = 0.0f;

        [Tooltip("Physics layers that stop the beam.")]
        [SerializeField] private LayerMask m_collideWith = GDConstants.DefaultProjectileMask;

        /// <summary>
        /// Null: every object the beam touches is a target.
        /// </summary>
        [Tooltip("Optional: objects the beam hits. Leaving it empty will consider all GDObjects as valid targets")]
        [SerializeField] private GDObjectFilter m_targetFilter = null;

        [Tooltip("Number of hits per second on the target the beam touches.")]
        [SerializeField] private float m_hitsPerSecond = 10.0f;

        [Tooltip("Called on each hit. Use 'Current Target' to refer to the touched object and 'Current Position' to refer to where the beam touches it")]
        [SerializeField] private GDActionArray m_onHitTarget = new GDActionArray(0);

        public float Range { get { return m_range; } }
        public float Radius { get { return m_radius; } }
        public LayerMask CollideWith { get { return m_collideWith; } }
        public GDObjectFilter TargetFilter { get { return m_targetFilter; } }
        public float HitsPerSecond { get { return m_hitsPerSecond; } }
        public GDActionArray OnHitTarget { get { return m_onHitTarget; } }
    }
}
