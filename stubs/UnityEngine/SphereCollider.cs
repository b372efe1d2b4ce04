// Stand-in for the Unity engine: SphereCollider (real ray test, no simulation).
namespace UnityEngine
{
    /// <summary>
    /// A sphere around center (local), of radius scaled by the largest axis of the object's scale.
    /// </summary>
    public sealed class SphereCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;

        public float radius { get; set; } = 0.5f;

        /// <summary>
        /// The world centre, and the radius scaled by the largest axis of the object's scale.
        /// </summary>
        internal Vector3 WorldCenter { get { return transform.TransformPoint(center); } }

        internal float WorldRadius
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                return Mathf.Abs(radius) * Mathf.Max(Mathf.Abs(scale.x), Mathf.Max(Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
            }
        }

        internal override Vector3 ClosestPoint(Vector3 point)
        {
            Vector3 worldCenter = WorldCenter;
            float worldRadius = WorldRadius;
            Vector3 offset = point - worldCenter;
            if (offset.sqrMagnitude <= worldRadius * worldRadius)
            {
                return point;
            }
            return worldCenter + offset.normalized * worldRadius;
        }

        internal override bool IntersectRay(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            Vector3 scale = transform.lossyScale;
            float worldRadius = Mathf.Abs(radius) * Mathf.Max(Mathf.Abs(scale.x), Mathf.Max(Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
            Vector3 worldCenter = transform.TransformPoint(center);

            // |o + t d - c|^2 = r^2 with |d| = 1: t^2 + 2 b t + c = 0.
            Vector3 offset = origin - worldCenter;
            float b = Vector3.Dot(offset, direction);
            float c = offset.sqrMagnitude - worldRadius * worldRadius;
            if (c < 0f)
            {
                return false;
            }
            float discriminant = b * b - c;
            if (discriminant < 0f)
            {
                return false;
            }
            float t = -b - Mathf.Sqrt(discriminant);
            if (t < 0f)
            {
                return false;
            }
            distance = t;
            normal = (origin + direction * t - worldCenter).normalized;
            return true;
        }
    }
}
