/*
 * Plays a world FX through the GDWorldFXSystem singleton, either once per selected object at that
 * object's cached transform or once at the context's current position. Nothing is played when the
 * system instance is null. Each start transform goes through ApplyTransforms, which may replace it
 * with the designer transform, snap it to ground found by a downward raycast and report a moving
 * platform under it, and then adds the vertical offset. In object mode the context's CurrentObject
 * is switched to each object in turn and put back afterwards, and the selection list is handed
 * back to the context with ReleaseSelectedObjects.
 */
using Engine;
using System.Collections.Generic;
using UnityEngine;

namespace GameDesign
{
    public class GDActionPlayWorldFX : GDAction
    {
        [Tooltip("The World FX to play")]
        [SerializeField]
        private GDWorldFX           m_fx = null;
        [Tooltip("The default position to play the FX on. 'On Objects' uses the 'On Object' field below to select the positions. 'Current Position' represents the CurrentPosition value passed by down the hierarchy.")]
        [SerializeField]
        private EDefaultPosition    m_defaultPosition = EDefaultPosition.OnObjects;
        [Tooltip("The effect will be played once for each of these object, if 'Default Position' is set to 'On Object'.")]
        [SerializeField]
        private GDObjectSelectorAny m_onObject = GDObjectSelectorAny.CurrentObject;

        [SerializeField]
        [Tooltip("The optional transform to apply to the World FX relative to the default position.")]
        private GDTransform    m_transform = null;
        [SerializeField]
        [Tooltip("An additional vertical offset.")]
        private float m_additionalYOffset = 0f;
        [Tooltip("Whether the system should try to play the FX on the ground below the object")]
        [SerializeField]
        private bool m_findGround = false;

        /// <summary>
        /// The mask value 1 selects only physics layer 0 for the ground search.
        /// </summary>
        private static readonly LayerMask s_raycastLayerMask = 1;
        /// <summary>
        /// The ray starts s_raycastStartBias above the position and travels this plus the bias, so
        /// ground up to 10 units below is found; e.g. at y=5 the ray runs from y=7 down to y=-5.
        /// </summary>
        private static readonly float s_raycastDistance = 10f;
        private static readonly float s_raycastStartBias = 2f;

        /// <summary>
        /// Static, so one hit buffer serves every instance; RaycastNonAlloc stores at most 16 hits
        /// in it.
        /// </summary>
        private static RaycastHit[] s_raycastHit = new RaycastHit[16];

        private enum EDefaultPosition
        {
            OnObjects,
            CurrentPosition,
        }

        public override void Execute(ref GDContext context)
        {
            GDWorldFXSystem fxSys = GDWorldFXSystem.Instance();
            if (fxSys != null)
            {
                // Reassigned by each ApplyTransforms call, so each Play receives the platform
                // found for its own transform.
                GDMovingPlatform attachedToPlatform;
                if (m_defaultPosition == EDefaultPosition.OnObjects)
                {
                    List<GDObject> list = context.SelectObjects(m_onObject);
                    GDObject previousObject = context.CurrentObject;
                    for (int i = 0; i < list.Count; ++i)
                    {
                        GDObject selectedObject = list[i];
                        context.CurrentObject = selectedObject;


                        // Starts from the object's cached position, rotation and scale, which the
                        // designer transform may replace.
                        GenericTransform worldTransform = new GenericTransform(selectedObject.CachedPosition, selectedObject.CachedRotation, selectedObject.CachedScale);

                        ApplyTransforms(ref worldTransform, ref context, out attachedToPlatform);
                        fxSys.Play(m_fx, worldTransform, attachedToPlatform);
                    }
                    // Puts back the caller's current object, so later actions run with the same
                    // context see it unchanged.
                    context.CurrentObject = previousObject;
                    context.ReleaseSelectedObjects(list);
                }
                else
                {
                    // Identity rotation and unit scale, so only the position carries over unless
                    // the designer transform or a ground hit replaces the rotation.
                    GenericTransform worldTransform = new GenericTransform(context.CurrentPosition, Quaternion.identity, Vector3.one);

                    ApplyTransforms(ref worldTransform, ref context, out attachedToPlatform);
                    fxSys.Play(m_fx, worldTransform, attachedToPlatform);
                }
            }
        }

        /// <summary>
        /// Edits the transform in place. The platform result stays null unless a ground hit is
        /// found on a GDMovingPlatform.
        /// </summary>
        private void ApplyTransforms(ref GenericTransform transform, ref GDContext context, out GDMovingPlatform attachedToPlatform)
        {
            attachedToPlatform = null;

            // When the designer transform is set and valid it replaces the default transform; on
            // objects it is located with each object as the current object.
            if (m_transform != null)
            {
                bool valid = false;
                // When GetTransform reports the result as not valid, the default transform is kept
                // unchanged.
                GenericTransform gdTransform = m_transform.GetTransform(ref context, out valid);

                if (valid)
                {
                    transform = gdTransform;
                }
            }
            if (m_findGround)
            {
                Vector3 from = transform.Position + Vector3.up * s_raycastStartBias;
                int hitCount = Physics.RaycastNonAlloc(from, Vector3.down, s_raycastHit, (s_raycastDistance + s_raycastStartBias), s_raycastLayerMask, QueryTriggerInteraction.Ignore);

                if (hitCount > 0)
                {
                    int closestIndex = s_raycastHit.GetClosestIndex(hitCount);

                    // Only surfaces with normal.y above 0.7, which is less than about 45.6 degrees
                    // of slope, count as ground; on steeper hits the transform and platform stay
                    // as they were.
                    if (s_raycastHit[closestIndex].normal.y > 0.7f)
                    {
                        transform.Position = s_raycastHit[closestIndex].point;

                        Vector3 normal    = s_raycastHit[closestIndex].normal;
                        // The surface normal becomes the up axis. On flat ground, Cross((0,1,0),
                        // (-1,0,0)) gives (0,0,1), so the FX faces world +Z and any earlier
                        // rotation, including the designer one, is dropped.
                        Vector3 tangent   = Vector3.Cross(normal, Vector3.left);
                        transform.Rotation = Quaternion.LookRotation(tangent, normal);

                        // The result is null when the hit collider's object is not a
                        // GDMovingPlatform.
                        attachedToPlatform = s_raycastHit[closestIndex].collider.GetGDObject() as GDMovingPlatform;
                    }
                }
            }
            
            // The offset is added in every case and after ground snapping, so it lifts the FX
            // above the hit point; e.g. 0.5 places it half a unit above the ground.
            transform.Position = transform.Position + m_additionalYOffset * Vector3.up;
        }
    }
}
