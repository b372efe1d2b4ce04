/*
 * Moves each selected object to a computed transform and resets it there. The base transform comes
 * either from another selected object's cached position, rotation and scale, or from the context's
 * current position and rotation with unit scale. ApplyTransforms may then replace it outright with
 * the optional GDTransform result. When bounds are used, the position is shifted along the
 * transform's up axis, and ResetToTransform receives the final value before the list is released.
 */
using Engine;
using System.Collections.Generic;
using UnityEngine;

namespace GameDesign
{
    public class GDActionSetTransform : GDPhysicalAction
    {
        private enum EDefaultPosition
        {
            OnObjects,
            CurrentPosition
        }


        [SerializeField, Tooltip("The object set the speed of")]
        private GDObjectSelectorAny m_objectToMove;

        [SerializeField, Tooltip("The default position to move the object to. 'On Objects' uses the 'On Object' field below to select the positions. 'Current Position' represents the CurrentPosition value passed by down the hierarchy.")]
        private EDefaultPosition m_defaultPosition = EDefaultPosition.OnObjects;

        [SerializeField, Tooltip("The target the object will be moved to, if 'Default Position' is set to 'On Object'.")]
        private GDObjectSelectorSingle m_onObject;

        [SerializeField, Tooltip("The optional transform to apply to the object relative to the default position.")]
        private GDTransform m_transform;

        [SerializeField, Tooltip("Whether to offset the respawn location with the object bounds")]
        private bool m_useBounds = true;

        public override void Execute(ref GDContext context)
        {
            List<GDObject> objectsToModify = context.SelectObjects(m_objectToMove);

            for (int i = 0; i < objectsToModify.Count; i++)
            {
                if (m_defaultPosition == EDefaultPosition.OnObjects)
                {
                    //Select the target
                    GDObject targetObject = context.SelectObject(m_onObject);

                    GenericTransform targetTransform = new GenericTransform(targetObject.CachedPosition, targetObject.CachedRotation, targetObject.CachedScale);

                    //Apply the override transforms
                    ApplyTransforms(ref targetTransform, ref context);

                    //If the bounds are on, we also want to offset the position on Y, in order not to poor in the floor and so on
                    //Very useful for respawns and that stuff
                    if (m_useBounds)
                    {
                        Bounds b = objectsToModify[i].Bounds;
                        // The shift is extents.y minus center.y along Up; for example, extents.y 1
                        // and center.y 0.25 moves the position up by 0.75.
                        targetTransform.Position += targetTransform.Up * (b.extents.y - b.center.y);
                    }

                    objectsToModify[i].ResetToTransform(targetTransform, ref context);
                }
                else
                {
                    // Scale is fixed at one here because the context carries only a position and a
                    // rotation.
                    GenericTransform targetTransform = new GenericTransform(context.CurrentPosition, context.CurrentRotation, Vector3.one);
                    ApplyTransforms(ref targetTransform, ref context);

                    if (m_useBounds)
                    {
                        Bounds b = objectsToModify[i].Bounds;
                        targetTransform.Position += targetTransform.Up * (b.extents.y - b.center.y);
                    }

                    objectsToModify[i].ResetToTransform(targetTransform, ref context);
                }
            }

            context.ReleaseSelectedObjects(objectsToModify);
        }

        /// <summary>
        /// Replaces the whole transform rather than combining with it. When the optional
        /// GDTransform reports a located result, that result wins and the default position built by
        /// Execute is discarded; otherwise the argument is left as it was.
        /// </summary>
        void ApplyTransforms(ref GenericTransform transform, ref GDContext context)
        {
            if (m_transform != null)
            {
                bool located = false;
                GenericTransform resetTransform = m_transform.GetTransform(ref context, out located);

                if (located)
                {
                    transform = resetTransform;
                }
            }
        }
    }
}
