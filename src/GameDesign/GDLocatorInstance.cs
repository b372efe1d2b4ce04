using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// A locator as it moves one object. Update (each frame) and FixedUpdate (each physics step)
    /// return true when the object is to be placed at the pose and given the velocity the locator
    /// gives.
    /// </summary>
    public abstract class GDLocatorInstance
    {
        protected GDObject m_self;

        public virtual void Initialise(GDObject self)
        {
            m_self = self;
        }

        /// <summary>
        /// Starts the motion afresh (the object is placed again).
        /// </summary>
        public abstract void Reset();

        public virtual bool Update()
        {
            return false;
        }

        public virtual bool FixedUpdate()
        {
            return false;
        }

        public abstract Engine.GenericTransform GetTransform(ref GDContext context, out bool isTransformValid);

        public abstract Vector3 GetVelocity(ref GDContext context, out bool isVelocityValid);

        /// <summary>
        /// Writes the locator's own state for remote copies; most locators have none.
        /// </summary>
        public virtual void OnNetworkSerialize(Gameplay.NetworkUtils.Writer writer)
        {
        }

        public virtual void OnNetworkDeserialize(Gameplay.NetworkUtils.Reader reader)
        {
        }

        /// <summary>
        /// The object is pushed out of an exclusion zone at that velocity.
        /// </summary>
        public virtual void ApplyExclusionVelocity(Vector3 velocity)
        {
        }

        public virtual void OnOwnerDestroyed()
        {
        }

        /// <summary>
        /// The locally controlled object stays in contact with another (obj, or null for the
        /// environment).
        /// </summary>
        public virtual void OnCollisionStayLocal(GDObject obj, Collision collision)
        {
        }
    }
}
