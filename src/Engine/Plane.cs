using UnityEngine;

namespace Engine
{
    /// <summary>
    /// A plane through a point with a unit normal, held by value.
    /// </summary>
    public struct Plane
    {
        private Vector3 m_normal;
        private float m_distance;

        /// <summary>
        /// The horizontal plane through the origin.
        /// </summary>
        public void reset()
        {
            m_normal = Vector3.up;
            m_distance = 0f;
        }

        public void generate(Vector3 point, Vector3 normal)
        {
            m_normal = normal.normalized;
            m_distance = -Vector3.Dot(m_normal, point);
        }

        /// <summary>
        /// The vector less its part along the normal, so it lies in the plane.
        /// </summary>
        public Vector3 projectVectorOnToPlane(Vector3 vector)
        {
            return vector - m_normal * Vector3.Dot(vector, m_normal);
        }
    }
}
