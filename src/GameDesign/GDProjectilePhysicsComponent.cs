using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// The rigidbody body of a bouncing projectile: the physics moves it while it flies free, and
    /// its collisions and triggers go to the projectile's logic. Reeled in, it flies straight to a
    /// target at the logic data's return speed and tells the logic once, when it is there.
    /// </summary>
    public class GDProjectilePhysicsComponent : MonoBehaviour
    {
        public enum Mode
        {
            Free,
            ReelIn,
        }

        private GDProjectileLogic m_logic;
        private Rigidbody m_rigidBody;
        private Mode m_mode;
        private Transform m_reelInTarget;

        public Rigidbody RigidBody { get { return m_rigidBody; } }

        /// <summary>
        /// Links the body to its logic; a prefab without a rigidbody gets one.
        /// </summary>
        public void Initialise(GDProjectileLogic logic)
        {
            m_logic = logic;
            m_rigidBody = GetComponent<Rigidbody>();
            if (m_rigidBody == null)
            {
                m_rigidBody = gameObject.AddComponent<Rigidbody>();
            }
        }

        /// <summary>
        /// Free: the physics moves the body. ReelIn: the body is kinematic and flies to the target.
        /// </summary>
        public void SetMode(Mode mode, Transform reelInTarget)
        {
            m_mode = mode;
            m_reelInTarget = reelInTarget;
            m_rigidBody.isKinematic = mode == Mode.ReelIn;
        }

        /// <summary>
        /// Launches the body from the position at the velocity, scaled to the radius (the prefab's
        /// collider is of unit size).
        /// </summary>
        public void StartProjectile(Vector3 position, Vector3 velocity, float radius)
        {
            transform.position = position;
            transform.localScale = Vector3.one * radius;
            m_rigidBody.velocity = velocity;
            m_rigidBody.angularVelocity = Vector3.zero;
        }

        void FixedUpdate()
        {
            if (m_mode != Mode.ReelIn || m_reelInTarget == null)
            {
                return;
            }
            Vector3 toTarget = m_reelInTarget.position - transform.position;
            float speed = m_logic.Data.ReturnSpeed;
            float step = speed * Time.fixedDeltaTime;
            if (toTarget.magnitude <= step)
            {
                transform.position = m_reelInTarget.position;
                m_rigidBody.velocity = Vector3.zero;
                m_reelInTarget = null;
                m_logic.OnReelInFinished();
            }
            else
            {
                m_rigidBody.velocity = toTarget.normalized * speed;
                transform.position += m_rigidBody.velocity * Time.fixedDeltaTime;
            }
        }

        void OnCollisionEnter(Collision collision)
        {
            m_logic.OnCollisionEnter(collision);
        }

        void OnTriggerEnter(Collider other)
        {
            m_logic.OnTriggerEnter(other);
        }

        void OnTriggerStay(Collider other)
        {
            m_logic.OnTriggerStay(other);
        }
    }
}
