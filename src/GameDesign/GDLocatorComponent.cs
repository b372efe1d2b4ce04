using Engine;
using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// Runs an object's locator: when the locator says so, each frame or physics step, the object
    /// is placed at the locator's pose and its body given the locator's velocity.
    /// </summary>
    public class GDLocatorComponent : GDComponent
    {
        private GDLocatorInstance m_locator;

        /// <summary>
        /// Has the object moved by a new instance of the locator; null stops it.
        /// </summary>
        public void SetLocator(GDLocator locator)
        {
            m_locator = locator != null ? locator.CreateInstance() : null;
            if (m_locator != null)
            {
                m_locator.Initialise(m_self);
            }
        }

        /// <summary>
        /// The object is destroyed: the locator hands on what it moved (see
        /// <see cref="GDLocatorInstance.OnOwnerDestroyed"/>).
        /// </summary>
        public void OnOwnerDestroyed()
        {
            if (m_locator != null)
            {
                m_locator.OnOwnerDestroyed();
            }
        }

        void Update()
        {
            if (m_locator != null && m_locator.Update())
            {
                Place();
            }
        }

        void FixedUpdate()
        {
            if (m_locator != null && m_locator.FixedUpdate())
            {
                Place();
            }
        }

        /// <summary>
        /// The locator hears of what the object rests on or pushes against (a moving platform
        /// carries it).
        /// </summary>
        void OnCollisionStay(Collision collision)
        {
            if (m_locator != null)
            {
                m_locator.OnCollisionStayLocal(collision.collider.GetComponent<GDObject>(), collision);
            }
        }

        private void Place()
        {
            GDContext context = m_self.Context;
            bool isValid;
            GenericTransform pose = m_locator.GetTransform(ref context, out isValid);
            if (isValid)
            {
                m_self.SetTransform(pose, ref context);
            }
            Vector3 velocity = m_locator.GetVelocity(ref context, out isValid);
            Rigidbody body = m_self.GetRigidBody();
            if (isValid && body != null)
            {
                body.velocity = velocity;
            }
        }
    }
}
