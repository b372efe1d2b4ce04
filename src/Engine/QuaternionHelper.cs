using UnityEngine;

namespace Engine
{
    /// <summary>
    /// Quaternion maths the engine's physics snapshots need.
    /// </summary>
    public static class QuaternionHelper
    {
        /// <summary>
        /// The quaternion scaled to unit length; identity for one of (near) zero length.
        /// </summary>
        public static Quaternion Normalise(Quaternion q)
        {
            float length = Mathf.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            if (length < Mathf.Epsilon)
            {
                return Quaternion.identity;
            }
            float inverse = 1.0f / length;
            return new Quaternion(q.x * inverse, q.y * inverse, q.z * inverse, q.w * inverse);
        }

        /// <summary>
        /// The rigid transform (unit scale) that turns by the rotation, then moves to the position.
        /// </summary>
        public static Matrix4x4 ToMatrix4x4(Vector3 position, Quaternion rotation)
        {
            return Matrix4x4.TRS(position, rotation, Vector3.one);
        }
    }
}
