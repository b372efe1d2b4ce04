using UnityEngine;
using System.Collections.Generic;

namespace GameDesign
{
    /// <summary>
    /// Pushes each selected object along a direction that is evaluated per target, because the
    /// current object is set first.
    /// </summary>
    public class GDActionPhysicalPush : GDPhysicalAction
    {

        [SerializeField, Tooltip("The object to push")]
        private GDObjectSelectorAny m_objectToPush = GDObjectSelectorAny.CurrentTarget;

        [SerializeField, Tooltip("The direction the object will be pushed in")]
        private GDDirection m_direction;

        [SerializeField, Tooltip("The force the object will be pushed with")]
        private float m_force = 10;

        [SerializeField, Tooltip("Optional: the offset to use when applying the push to impair an angular momentum. Not specifying this value will make the force apply to the centre of mass")]
        private GDOffset m_applicationPointOffset;

        [SerializeField]
        private ForceMode m_forceMode;


        [SerializeField, Tooltip("If this is ticked, the action will add an amount of energy to the target, instead of an amount of velocity. Consequently, the change in velocity will be reduced the faster the target object already moves.")]
        private bool m_fixedEnergy;

        public override void Execute(ref GDContext context)
        {
            //Direction must not be null
            if (m_direction == null)
            {
                return;
            }

            List<GDObject> targets = context.SelectObjects(m_objectToPush);

            // The current object is replaced for each target and restored once the loop ends.
            GDObject previousObject = context.CurrentObject;

            for(int i = 0; i < targets.Count; i++)
            {
                context.CurrentObject = targets[i];

                bool found = false;

                Vector3 direction = m_direction.GetDirection(ref context, out found);

                // A target whose direction can't be found is not pushed.
                if (found)
                {
                    float force = m_force;


                    // Adds the force as energy, not as speed. The new speed is the root of the
                    // squared current speed plus the squared force, minus the current speed. At
                    // rest with force 10 this gives 10. Moving at 10 gives sqrt(200) minus 10,
                    // about 4.14, so fast targets gain less.
                    if (m_fixedEnergy)
                    {
                        // use the velocity vector and the force to figure out how much extra velocity we need to gain to get the above hardcoded force as fixed energy... 
                        // We basically use a pythagoras to get the new resulting velocity, and subtract the original to get the correct difference in velocity to apply.
                        Vector3 velocityVector = context.CurrentObject.GetVelocity();
                        float startingVelocity = velocityVector.magnitude;
                        // get the target velocity 
                        force = Mathf.Sqrt(startingVelocity * startingVelocity + (force * force)) - startingVelocity;

                    }


                    // The offset is passed as set; per its tooltip, leaving it unset pushes at the
                    // centre of mass.
                    context.CurrentObject.PhysicalPush(force * direction, m_applicationPointOffset, m_forceMode, ref context);
                }
            }

            context.CurrentObject = previousObject;

            context.ReleaseSelectedObjects(targets);
        }
    }
}
