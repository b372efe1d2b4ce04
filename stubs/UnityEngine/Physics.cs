// Stand-in for the Unity engine: Physics queries, computed against the colliders present (no simulation).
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
