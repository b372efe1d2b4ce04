// Stand-in for the Unity engine: BoxCollider (real ray test, no simulation).
namespace UnityEngine
{
    /// <summary>
    /// A box of size around center, both in the object's local space (so it turns and scales with it).
    /// </summary>
    public sealed class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;

        public Vector3 size { get; set; } = Vector3.one;

        /// <summary>
        /// The point clamped into the box in its local frame, taken back to world space.
        /// </summary>
        internal override Vector3 ClosestPoint(Vector3 point)
        {
            Vector3 local = transform.worldToLocalMatrix.MultiplyPoint3x4(point);
            Vector3 half = new Vector3(Mathf.Abs(size.x), Mathf.Abs(size.y), Mathf.Abs(size.z)) * 0.5f;
            Vector3 clamped = Vector3.Min(Vector3.Max(local, center - half), center + half);
            return transform.localToWorldMatrix.MultiplyPoint3x4(clamped);
        }

        /// <summary>
        /// Slab test in the box's local frame. The local direction is not normalised, so the ray
        /// parameter stays the world distance.
        /// </summary>
        internal override bool IntersectRay(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            Matrix4x4 worldToLocal = transform.worldToLocalMatrix;
            Vector3 localOrigin = worldToLocal.MultiplyPoint3x4(origin);
            Vector3 localDirection = worldToLocal.MultiplyVector(direction);
            Vector3 half = new Vector3(Mathf.Abs(size.x), Mathf.Abs(size.y), Mathf.Abs(size.z)) * 0.5f;
            Vector3 min = center - half;
            Vector3 max = center + half;

            float enter = float.NegativeInfinity;
            float exit = float.PositiveInfinity;
            int enterAxis = -1;
            for (int axis = 0; axis < 3; axis++)
            {
                float o = localOrigin[axis];
                float d = localDirection[axis];
                if (Mathf.Abs(d) < 1e-12f)
                {
                    if (o < min[axis] || o > max[axis])
                    {
                        return false;
                    }
                    continue;
                }
                float t0 = (min[axis] - o) / d;
                float t1 = (max[axis] - o) / d;
                if (t0 > t1)
                {
                    float swap = t0;
                    t0 = t1;
                    t1 = swap;
                }
                if (t0 > enter)
                {
                    enter = t0;
                    enterAxis = axis;
                }
                if (t1 < exit)
                {
                    exit = t1;
                }
            }
            // No entering face (every axis parallel and inside), or the ray starts inside, or it misses.
            if (enterAxis < 0 || enter < 0f || enter > exit)
            {
                return false;
            }

            Vector3 localNormal = Vector3.zero;
            localNormal[enterAxis] = localDirection[enterAxis] > 0f ? -1f : 1f;
            // Normals map to world space with the inverse transpose.
            normal = worldToLocal.transpose.MultiplyVector(localNormal).normalized;
            distance = enter;
            return true;
        }
    }
}
