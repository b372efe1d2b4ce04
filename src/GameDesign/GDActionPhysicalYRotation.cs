/*
 * Applies a spin about world up to every selected object, calling PhysicalRotation with up scaled
 * by the force and the configured force mode.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GameDesign
{
    public class GDActionPhysicalYRotation : GDPhysicalAction
    {

        [SerializeField, Tooltip("The object to rotate")]
        private GDObjectSelectorAny m_objectToRotate = GDObjectSelectorAny.CurrentTarget;

        [SerializeField, Tooltip("The force the object will be rotated with")]
        private float m_force = 10;

        [SerializeField]
        private ForceMode m_forceMode;
        
        public override void Execute(ref GDContext context)
        {
            List<GDObject> targets = context.SelectObjects(m_objectToRotate);

            GDObject previousObject = context.CurrentObject;

            for(int i = 0; i < targets.Count; i++)
            {
                // CurrentObject points at each target during its call, and the previous value is
                // restored after the loop, before the list is released.
                context.CurrentObject = targets[i];

                targets[i].PhysicalRotation(Vector3.up * m_force, m_forceMode, ref context);
            }

            context.CurrentObject = previousObject;

            context.ReleaseSelectedObjects(targets);
        }
    }
}
