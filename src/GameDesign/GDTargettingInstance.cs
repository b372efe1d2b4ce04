using System.Collections.Generic;
using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// The targetting of one weapon: the target it holds this frame, the carrier's aim and the
    /// direction to the target. The weapon updates it each frame before it fires.
    /// </summary>
    public class GDTargettingInstance
    {
        private readonly GDTargetting m_targettingAsset;
        private readonly GDObject m_carrier;
        private readonly List<GDObject> m_candidates = new List<GDObject>();
        private GDObject m_currentTarget;

        public GDTargettingInstance(GDTargetting targettingAsset, GDObject carrier)
        {
            m_targettingAsset = targettingAsset;
            m_carrier = carrier;
        }

        public GDTargetting TargettingAsset { get { return m_targettingAsset; } }

        /// <summary>
        /// The target found by the last update, or null.
        /// </summary>
        public GDObject CurrentTarget
        {
            get { return m_currentTarget != null && m_currentTarget.IsValid ? m_currentTarget : null; }
        }

        /// <summary>
        /// Takes as target the nearest valid object in the shape, ahead of the carrier as it is this
        /// frame.
        /// </summary>
        public void Update()
        {
            GDShape shape = m_targettingAsset.Shape;
            shape.Position = m_carrier.CachedCentre;
            shape.Direction = m_carrier.CachedForward;
            m_candidates.Clear();
            GDObjectFinder.FindObjectsInShape(m_candidates, shape, m_targettingAsset.ValidTargetTypes, m_targettingAsset.TargetFilter, m_carrier);
            m_currentTarget = null;
            float nearest = float.MaxValue;
            for (int i = 0; i < m_candidates.Count; ++i)
            {
                float distance = (m_candidates[i].CachedCentre - shape.Position).sqrMagnitude;
                if (m_candidates[i] != m_carrier && distance < nearest)
                {
                    nearest = distance;
                    m_currentTarget = m_candidates[i];
                }
            }
        }

        /// <summary>
        /// Where the carrier aims: along its forward.
        /// </summary>
        public void GetAimingDirection(out Vector3 direction)
        {
            direction = m_carrier.CachedForward;
        }

        /// <summary>
        /// The unit direction from the carrier's centre to the target's; false, with the aim, when
        /// there is no target.
        /// </summary>
        public bool GetTargetDirection(out Vector3 direction)
        {
            GDObject target = CurrentTarget;
            if (target == null)
            {
                GetAimingDirection(out direction);
                return false;
            }
            direction = (target.CachedCentre - m_carrier.CachedCentre).normalized;
            return true;
        }
    }
}
