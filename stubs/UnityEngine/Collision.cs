// Stand-in for the Unity engine: Collision (what OnCollisionEnter and OnCollisionStay receive).
namespace UnityEngine
{
    /// <summary>
    /// Two colliders that started to touch, as seen by one of them: the other collider, the
    /// contacts, and the velocity of this body relative to the other.
    /// </summary>
    public class Collision
    {
        private readonly Collider m_Collider;
        private readonly ContactPoint[] m_Contacts;
        private readonly Vector3 m_RelativeVelocity;

        internal Collision(Collider other, ContactPoint[] contacts, Vector3 relativeVelocity)
        {
            m_Collider = other;
            m_Contacts = contacts;
            m_RelativeVelocity = relativeVelocity;
        }

        public Collider collider { get { return m_Collider; } }
        public ContactPoint[] contacts { get { return m_Contacts; } }
        public Vector3 relativeVelocity { get { return m_RelativeVelocity; } }
    }
}
