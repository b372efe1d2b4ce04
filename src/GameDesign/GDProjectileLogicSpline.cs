using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// Follows a Catmull-Rom curve from the muzzle through the data's points (placed in the
    /// shot's frame) at the speed it was fired at, each segment taken as long as its chord. Each
    /// step is cast like a ballistic one: the first valid hit ends it (a target or a non-target),
    /// and reaching the curve's end or the end of its lifetime expires it.
    /// </summary>
    public class GDProjectileLogicSpline : GDProjectileLogic
    {
        private readonly GDProjectileLogicDataSpline m_data;
        private readonly RaycastHit[] m_raycastHit = new RaycastHit[16];
        private Vector3[] m_path;
        private int m_segment;
        private float m_segmentProgress;
        private float m_speed;

        public GDProjectileLogicSpline(GDObject owner, GDProjectileGameplayData gameplayData, GDProjectileLogicDataBase data, IGDProjectileEventReceiver eventReceiver)
        : base(owner, gameplayData, data, eventReceiver)
        {
            m_data = data as GDProjectileLogicDataSpline;
        }

        public override void OnDestroy()
        {
        }

        /// <summary>
        /// The curve's points in the world: the muzzle, then the data's points turned to face
        /// the shot's direction (its velocity when no direction is given).
        /// </summary>
        public override void Start(Vector3 startPosition, Vector3 startVelocity, Vector3 startDirection, float lifetime, float ignoreCollisionsDistance)
        {
            base.Start(startPosition, startVelocity, startDirection, lifetime, ignoreCollisionsDistance);
            Vector3 forward = startDirection.sqrMagnitude > 0.0f ? startDirection : startVelocity;
            Quaternion frame = forward.sqrMagnitude > 0.0f ? Quaternion.LookRotation(forward) : Quaternion.identity;
            Vector3[] points = m_data.Points;
            m_path = new Vector3[points.Length + 1];
            m_path[0] = startPosition;
            for (int i = 0; i < points.Length; ++i)
            {
                m_path[i + 1] = startPosition + frame * points[i];
            }
            m_segment = 0;
            m_segmentProgress = 0.0f;
            m_speed = startVelocity.magnitude;
        }

        public override void Update()
        {
            float t = Time.deltaTime;
            if (m_state != EProjectileState.Alive || t <= 0.0f)
            {
                return;
            }
            m_lifetime -= t;
            Vector3 next = Advance(m_speed * t);
            Vector3 step = next - m_position;
            if (step.sqrMagnitude > 0.0f)
            {
                if (CastStep(step))
                {
                    return;
                }
                m_velocity = step / t;
            }
            m_position = next;
            if (m_segment >= m_path.Length - 1 || m_lifetime <= 0.0f)
            {
                m_eventReceiver.OnProjectileExpired(this, m_position);
                m_state = EProjectileState.Dead;
            }
        }

        /// <summary>
        /// Moves the distance along the curve and gives the point reached (the last point once
        /// the curve is run through).
        /// </summary>
        private Vector3 Advance(float distance)
        {
            int last = m_path.Length - 1;
            while (distance > 0.0f && m_segment < last)
            {
                float length = (m_path[m_segment + 1] - m_path[m_segment]).magnitude;
                float left = (1.0f - m_segmentProgress) * length;
                if (distance < left)
                {
                    m_segmentProgress += distance / length;
                    distance = 0.0f;
                }
                else
                {
                    distance -= left;
                    ++m_segment;
                    m_segmentProgress = 0.0f;
                }
            }
            if (m_segment >= last)
            {
                return m_path[last];
            }
            Vector3 p0 = m_path[Mathf.Max(m_segment - 1, 0)];
            Vector3 p1 = m_path[m_segment];
            Vector3 p2 = m_path[m_segment + 1];
            Vector3 p3 = m_path[Mathf.Min(m_segment + 2, last)];
            float u = m_segmentProgress;
            return 0.5f * (2.0f * p1 + (p2 - p0) * u + (2.0f * p0 - 5.0f * p1 + 4.0f * p2 - p3) * (u * u) + (3.0f * p1 - p0 - 3.0f * p2 + p3) * (u * u * u));
        }

        /// <summary>
        /// Casts the step as the ballistic logic does; on a valid hit it reports it, pushes the
        /// object hit, ends and returns true.
        /// </summary>
        private bool CastStep(Vector3 step)
        {
            float distance = step.magnitude;
            Vector3 direction = step / distance;
            int hitCount;
            if (m_radius > 0.0f)
            {
                hitCount = Physics.SphereCastNonAlloc(m_position, m_radius, direction, m_raycastHit, distance, m_gameplayData.CollideWith);
            }
            else
            {
                hitCount = Physics.RaycastNonAlloc(m_position, direction, m_raycastHit, distance, m_gameplayData.CollideWith);
            }
            GDObject go = null;
            bool isOtherOwner = false;
            int index = hitCount > 0 ? m_raycastHit.GetClosestIndex(hitCount, m_owner, m_ignoreCollisionRemainingDistance, out go, out isOtherOwner) : -1;
            if (index == -1)
            {
                m_ignoreCollisionRemainingDistance -= distance;
                return false;
            }
            RaycastHit hit = m_raycastHit[index];
            Vector3 normal = hit.normal;
            m_position = hit.distance > 0.0f ? hit.point + m_radius * normal : m_position;
            m_velocity = direction * m_speed;
            if (go != null && (m_gameplayData.TargetFilter == null || m_gameplayData.TargetFilter.TestObject(go, m_owner)))
            {
                m_eventReceiver.OnProjectileHitTarget(this, go, m_position, normal, isOtherOwner);
            }
            else
            {
                m_eventReceiver.OnProjectileHitNonTarget(this, hit.collider, m_position, normal);
            }
            if (go != null)
            {
                AddForceToPhysicalObject(go);
            }
            m_state = EProjectileState.Dead;
            return true;
        }
    }
}
