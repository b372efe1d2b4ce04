using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// A bouncing projectile that comes back: when its lifetime runs out, or when it hits a target,
    /// it is reeled in to its owner at the data's return speed, ignoring what it meets on the way,
    /// and ends there. Running out of bounces still ends it where it is.
    /// </summary>
    public class GDProjectileLogicBouncingBoomerang : GDProjectileLogicBouncing
    {
        private bool m_returning;

        public GDProjectileLogicBouncingBoomerang(GDObject owner, GDProjectileGameplayData gameplayData, GDProjectileLogicDataBase data, IGDProjectileEventReceiver eventReceiver)
        : base(owner, gameplayData, data, eventReceiver)
        {
        }

        public bool IsReturning { get { return m_returning; } }

        public override void Start(Vector3 startPosition, Vector3 startVelocity, Vector3 startDirection, float lifetime, float ignoreCollisionsDistance)
        {
            base.Start(startPosition, startVelocity, startDirection, lifetime, ignoreCollisionsDistance);
            m_returning = false;
        }

        public override void Update()
        {
            if (m_state == EProjectileState.Alive && !m_returning && m_lifetime - Time.deltaTime <= 0.0f)
            {
                m_lifetime -= Time.deltaTime;
                StartReturning();
            }
            if (m_state == EProjectileState.Alive && m_returning)
            {
                m_position = m_projectilePhysics.transform.position;
                m_velocity = m_projectilePhysics.RigidBody.velocity;
                if (m_owner == null)
                {
                    // The owner is gone: there is nothing to come back to.
                    m_eventReceiver.OnProjectileExpired(this, m_position);
                    m_state = EProjectileState.Dying;
                }
                return;
            }
            base.Update();
        }

        public override void OnCollisionEnter(Collision collision)
        {
            if (!m_returning)
            {
                base.OnCollisionEnter(collision);
            }
        }

        /// <summary>
        /// A target hit on the way out sends it back instead of ending it.
        /// </summary>
        public override void OnTriggerEnter(Collider collider)
        {
            if (m_returning)
            {
                return;
            }
            base.OnTriggerEnter(collider);
            if (m_state == EProjectileState.Dying)
            {
                m_state = EProjectileState.Alive;
                StartReturning();
            }
        }

        /// <summary>
        /// Back at the owner: it ends.
        /// </summary>
        public override void OnReelInFinished()
        {
            if (m_state == EProjectileState.Alive && m_returning)
            {
                m_position = m_projectilePhysics.transform.position;
                m_eventReceiver.OnProjectileReturned(this, m_position);
                m_state = EProjectileState.Dying;
            }
        }

        private void StartReturning()
        {
            m_returning = true;
            m_eventReceiver.OnProjectileStartsReturning(this, m_position);
            m_projectilePhysics.SetMode(GDProjectilePhysicsComponent.Mode.ReelIn, m_owner != null ? m_owner.transform : null);
        }
    }
}
