using System.Collections.Generic;
using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// Picks hits out of the buffers that the non-allocating physics queries fill.
    /// </summary>
    public static class RaycastHitArrayExtensions
    {
        /// <summary>
        /// The index of the nearest of the first count hits, or -1 when there are none.
        /// </summary>
        public static int GetClosestIndex(this RaycastHit[] hits, int count)
        {
            int closest = -1;
            for (int i = 0; i < count; ++i)
            {
                if (closest < 0 || hits[i].distance < hits[closest].distance)
                {
                    closest = i;
                }
            }
            return closest;
        }

        /// <summary>
        /// The index of the nearest of the first count hits that is not on the owner and not nearer
        /// than ignoreDistance, or -1; obj is the hit's GDObject (or null) and isOtherOwner tells
        /// whether that object is carried by another (see <see cref="ColliderExtensions.GetGDObject(Collider, out bool)"/>).
        /// </summary>
        public static int GetClosestIndex(this RaycastHit[] hits, int count, GDObject owner, float ignoreDistance, out GDObject obj, out bool isOtherOwner)
        {
            int closest = -1;
            obj = null;
            isOtherOwner = false;
            for (int i = 0; i < count; ++i)
            {
                if (hits[i].distance < ignoreDistance || (closest >= 0 && hits[i].distance >= hits[closest].distance))
                {
                    continue;
                }
                bool hitIsOtherOwner;
                GDObject hitObject = hits[i].collider.GetGDObject(out hitIsOtherOwner);
                if (owner != null && hitObject == owner)
                {
                    continue;
                }
                closest = i;
                obj = hitObject;
                isOtherOwner = hitIsOtherOwner;
            }
            return closest;
        }

        /// <summary>
        /// The index of the nearest of the first count hits that is not a trigger, or -1.
        /// </summary>
        public static int GetClosestNonTriggerIndex(this RaycastHit[] hits, int count)
        {
            int closest = -1;
            for (int i = 0; i < count; ++i)
            {
                if (!hits[i].collider.isTrigger && (closest < 0 || hits[i].distance < hits[closest].distance))
                {
                    closest = i;
                }
            }
            return closest;
        }

        /// <summary>
        /// The index of the nearest of the first count hits, skipping deployables whose name hash
        /// is not in blockingDeployableHashes (those do not block); -1 when every hit is skipped.
        /// </summary>
        public static int GetClosestIndexCustom(this RaycastHit[] hits, int count, HashSet<int> blockingDeployableHashes)
        {
            int closest = -1;
            for (int i = 0; i < count; ++i)
            {
                if (closest >= 0 && hits[i].distance >= hits[closest].distance)
                {
                    continue;
                }
                GDDeployableObject deployable = hits[i].collider.GetGDObject() as GDDeployableObject;
                if (deployable != null && !blockingDeployableHashes.Contains(deployable.DeployableAsset.NameHash))
                {
                    continue;
                }
                closest = i;
            }
            return closest;
        }
    }
}
