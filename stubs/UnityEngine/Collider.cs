// Stand-in for the Unity engine: Collider. Ray tests are computed against its shape; nothing is simulated.
namespace UnityEngine
{
    /// <summary>
    /// Base of the collision shapes. A disabled collider, or one on an inactive object, is not hit.
    /// As in Unity, a ray that starts inside the shape does not hit it.
    /// </summary>
    public abstract class Collider : Component
    {
        public bool enabled { get; set; } = true;

        public bool isTrigger { get; set; }

        /// <summary>
        /// The first point where the ray enters this shape within maxDistance (world units).
        /// </summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            if (!enabled || !gameObject.activeInHierarchy || ray.direction == Vector3.zero)
            {
                return false;
            }
            float distance;
            Vector3 normal;
            if (!IntersectRay(ray.origin, ray.direction, out distance, out normal) || distance > maxDistance)
            {
                return false;
            }
            hitInfo = new RaycastHit(ray.GetPoint(distance), normal, distance, this);
            return true;
        }

        /// <summary>
        /// The distance along the unit world direction to where the ray enters the shape, and the
        /// world normal there; false when it misses or starts inside.
        /// </summary>
        internal abstract bool IntersectRay(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal);
    }
}
