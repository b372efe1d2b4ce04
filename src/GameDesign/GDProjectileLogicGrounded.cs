using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// Ballistic flight that sticks to the ground once it reaches it. Before each ballistic step
    /// the ground is looked for under where the step ends; when the step would end on or in it (or
    /// the projectile already runs on it and the ground falls no steeper than the step is long),
    /// the upwards speed is set so that the step, gravity included, ends riding on the ground.
    /// Hits are then found by the ballistic step's cast as usual.
    /// </summary>
    public class GDProjectileLogicGrounded : GDProjectileLogicBallistic
    {
        /// <summary>
        /// How far above the ground the projectile's surface rides, so that its cast does not graze it.
        /// </summary>
        private const float k_groundClearance = 0.05f;

        private bool m_onGround;
        private readonly RaycastHit[] m_groundHits = new RaycastHit[16];

        public GDProjectileLogicGrounded(GDObject owner, GDProjectileGameplayData gameplayData, GDProjectileLogicDataBase data, IGDProjectileEventReceiver eventReceiver)
        : base(owner, gameplayData, data, eventReceiver)
        {
        }

        /// <summary>
        /// True once it has reached the ground (and while it keeps its height above a drop).
        /// </summary>
        public bool IsOnGround { get { return m_onGround; } }

        public override void Start(Vector3 startPosition, Vector3 startVelocity, Vector3 startDirection, float lifetime, float ignoreCollisionsDistance)
        {
            base.Start(startPosition, startVelocity, startDirection, lifetime, ignoreCollisionsDistance);
            m_onGround = false;
        }

        public override void Update()
        {
            float t = Time.deltaTime;
            if (m_state == EProjectileState.Alive && t > 0.0f)
            {
                FollowGround(t);
            }
            base.Update();
        }

        private void FollowGround(float t)
        {
            float gravity = m_data.Gravity;
            Vector3 velocity = m_velocity;
            // Where the ballistic step would end, and how much it may climb or, on the ground, fall.
            Vector3 end = m_position + (velocity - Vector3.up * gravity * t) * t;
            float stepLength = new Vector3(velocity.x, 0.0f, velocity.z).magnitude * t;
            float climb = m_baseData.LimitUpwardsSpeed ? m_baseData.UpwardsSpeedLimit * t : stepLength;
            float rideHeight = m_radius + k_groundClearance;
            float reach = climb + rideHeight + (m_onGround ? stepLength : 0.0f);

            float groundHeight;
            if (FindGround(end + Vector3.up * climb, reach, out groundHeight))
            {
                float rest = groundHeight + rideHeight;
                if (m_onGround || end.y <= rest)
                {
                    m_onGround = true;
                    velocity.y = (rest - m_position.y) / t + gravity * t;
                }
            }
            else if (m_onGround)
            {
                if (m_baseData.IgnoreGravityAboveDrops)
                {
                    velocity.y = gravity * t;
                }
                else
                {
                    m_onGround = false;
                }
            }
            // The speed upwards after the step's gravity stays within the limit.
            if (m_baseData.LimitUpwardsSpeed && velocity.y - gravity * t > m_baseData.UpwardsSpeedLimit)
            {
                velocity.y = m_baseData.UpwardsSpeedLimit + gravity * t;
            }
            m_velocity = velocity;
        }

        /// <summary>
        /// The height of the highest solid surface below the point within the distance that
        /// belongs to no game-design object (objects are hit, not run on).
        /// </summary>
        private bool FindGround(Vector3 from, float distance, out float height)
        {
            height = 0.0f;
            bool found = false;
            int count = Physics.RaycastNonAlloc(from, Vector3.down, m_groundHits, distance, m_gameplayData.CollideWith, QueryTriggerInteraction.Ignore);
            for (int i = 0; i < count; ++i)
            {
                if (m_groundHits[i].collider.GetGDObject() == null && (!found || m_groundHits[i].point.y > height))
                {
                    height = m_groundHits[i].point.y;
                    found = true;
                }
            }
            return found;
        }
    }
}
