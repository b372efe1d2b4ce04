// Stand-in for the Unity engine: Physics queries, computed against the colliders present (no simulation).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Whether a query hits trigger colliders. UseGlobal hits them, Unity's default.</summary>
    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
        Ignore = 1,
        Collide = 2,
    }

    /// <summary>
    /// Scene queries over every enabled collider on an active object.
    /// </summary>
    public static class Physics
    {
        private static readonly HashSet<KeyValuePair<Collider, Collider>> s_ignoredPairs = new HashSet<KeyValuePair<Collider, Collider>>();

        /// <summary>
        /// Makes the two colliders pass through each other, or collide again.
        /// </summary>
        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore)
        {
            s_ignoredPairs.Remove(new KeyValuePair<Collider, Collider>(collider2, collider1));
            if (ignore)
            {
                s_ignoredPairs.Add(new KeyValuePair<Collider, Collider>(collider1, collider2));
            }
            else
            {
                s_ignoredPairs.Remove(new KeyValuePair<Collider, Collider>(collider1, collider2));
            }
        }

        public static bool GetIgnoreCollision(Collider collider1, Collider collider2)
        {
            return s_ignoredPairs.Contains(new KeyValuePair<Collider, Collider>(collider1, collider2))
                || s_ignoredPairs.Contains(new KeyValuePair<Collider, Collider>(collider2, collider1));
        }

        /// <summary>
        /// The nearest hit within maxDistance on the colliders whose layer is in layerMask
        /// (triggers skipped when queryTriggerInteraction is Ignore).
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            Ray ray = new Ray(origin, direction);
            foreach (GameObject go in FrameLoop.Objects())
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0)
                {
                    continue;
                }
                foreach (Collider collider in go.GetComponents<Collider>())
                {
                    if (collider.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore)
                    {
                        continue;
                    }
                    RaycastHit hit;
                    if (collider.Raycast(ray, out hit, maxDistance) && (!found || hit.distance < hitInfo.distance))
                    {
                        hitInfo = hit;
                        found = true;
                    }
                }
            }
            return found;
        }
    }
}
