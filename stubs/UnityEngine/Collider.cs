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

        private PhysicMaterial m_material;

        /// <summary>
        /// This collider's own material, made on first use; a copied collider (Instantiate) gets its
        /// own copy of the original's, as in Unity.
        /// </summary>
        public PhysicMaterial material
        {
            get
            {
                if (m_material == null || m_material.m_owner != this)
                {
                    m_material = m_material == null ? new PhysicMaterial() : new PhysicMaterial(m_material);
                    m_material.m_owner = this;
                }
                return m_material;
            }
        }

        /// <summary>
        /// The rigidbody on this object or the nearest of its parents, which moves the collider; null
        /// for a static collider.
        /// </summary>
        internal Rigidbody AttachedRigidbody()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                Rigidbody body = t.GetComponent<Rigidbody>();
                if (body != null)
                {
                    return body;
                }
            }
            return null;
        }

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

        /// <summary>
        /// The point of the shape nearest to the world point (the point itself when it is inside).
        /// </summary>
        internal abstract Vector3 ClosestPoint(Vector3 point);
    }
}
