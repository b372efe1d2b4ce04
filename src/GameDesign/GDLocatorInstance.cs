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
    }
}
