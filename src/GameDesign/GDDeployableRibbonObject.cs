using System.Collections.Generic;
using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// A ribbon wall (its asset a <see cref="GDDeployableRibbon"/>): while attached to the object it
    /// was spawned from, it lays a wall segment behind it each time that object has gone the
    /// segment length. Each segment is a trigger box (PhysicsWidth x PhysicsHeight x SegmentLength)
    /// standing on the ribbon's line, whose triggers run the deployable's trigger actions. The
    /// ribbon detaches (OnRibbonDetached) after MaxSegmentCount segments or the attached duration,
    /// and stays until it expires.
    /// </summary>
    public class GDDeployableRibbonObject : GDDeployableObject
    {
        private readonly List<BoxCollider> m_segments = new List<BoxCollider>();
        private int m_segmentCount;
        private bool m_isAttached;
        private float m_attachedTimer;
        private Vector3 m_lastPoint;

        /// <summary>
        /// The ribbon's start, in the space of the object it was spawned from: the ribbon follows
        /// that point as the object moves.
        /// </summary>
        private Vector3 m_localAnchor;

        /// <summary>
        /// The segments laid since the ribbon was spawned.
        /// </summary>
        public int SegmentCount { get { return m_segmentCount; } }

        public bool IsAttached { get { return m_isAttached; } }

        private GDDeployableRibbon Ribbon { get { return (GDDeployableRibbon)DeployableAsset; } }

        /// <summary>
        /// The segments' triggers reach the ribbon through its body, which the ribbon makes (not
        /// moved by the physics) when its prefab has none.
        /// </summary>
        protected override void Awake()
        {
            if (GetComponent<Rigidbody>() == null)
            {
                gameObject.AddComponent<Rigidbody>().isKinematic = true;
            }
            base.Awake();
        }

        /// <summary>
        /// The ribbon starts at the spawn offset from its spawn point, and is attached when it has an
        /// object to follow.
        /// </summary>
        protected override void OnDeployed()
        {
            m_segmentCount = 0;
            m_lastPoint = CachedPosition + CachedRotation * Ribbon.SpawnOffset;
            m_attachedTimer = Ribbon.AttachedDuration;
            m_isAttached = Spawner != null;
            if (m_isAttached)
            {
                m_localAnchor = Quaternion.Inverse(Spawner.CachedRotation) * (m_lastPoint - Spawner.CachedPosition);
            }
        }

        protected override void UpdateDeployed(float deltaTime)
        {
            if (!m_isAttached)
            {
                return;
            }
            if (Spawner == null)
            {
                Detach();
                return;
            }
            Vector3 anchor = Spawner.CachedPosition + Spawner.CachedRotation * m_localAnchor;
            float segmentLength = Ribbon.SegmentLength;
            Vector3 toAnchor = anchor - m_lastPoint;
            while (m_segmentCount < Ribbon.MaxSegmentCount && segmentLength > 0.0f && toAnchor.magnitude >= segmentLength)
            {
                Vector3 end = m_lastPoint + toAnchor.normalized * segmentLength;
                LaySegment(m_lastPoint, end);
                m_lastPoint = end;
                toAnchor = anchor - m_lastPoint;
            }
            m_attachedTimer -= deltaTime;
            if (m_segmentCount >= Ribbon.MaxSegmentCount || m_attachedTimer <= 0.0f)
            {
                Detach();
            }
        }

        protected override void OnRecycled()
        {
            m_isAttached = false;
            for (int i = 0; i < m_segments.Count; ++i)
            {
                m_segments[i].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Stands the next segment on the line from start to end: a trigger box child of the
        /// ribbon, made the first time and reused after.
        /// </summary>
        private void LaySegment(Vector3 start, Vector3 end)
        {
            if (m_segmentCount == m_segments.Count)
            {
                GameObject segmentObject = new GameObject("Segment" + m_segmentCount);
                segmentObject.layer = gameObject.layer;
                segmentObject.transform.SetParent(transform, false);
                BoxCollider segment = segmentObject.AddComponent<BoxCollider>();
                segment.isTrigger = true;
                m_segments.Add(segment);
            }
            BoxCollider box = m_segments[m_segmentCount];
            GDDeployableRibbon ribbon = Ribbon;
            box.size = new Vector3(ribbon.PhysicsWidth, ribbon.PhysicsHeight, ribbon.SegmentLength);
            box.transform.position = (start + end) * 0.5f + Vector3.up * (ribbon.PhysicsHeight * 0.5f);
            box.transform.rotation = Quaternion.LookRotation(end - start);
            box.gameObject.SetActive(true);
            ++m_segmentCount;
        }

        private void Detach()
        {
            m_isAttached = false;
            Run(Ribbon.OnRibbonDetached, null);
        }
    }
}
