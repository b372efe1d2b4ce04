// Stand-in for the Unity engine: Plane (real maths).
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// An infinite plane: the points p with Dot(normal, p) + distance = 0, normal being a unit
    /// vector.
    /// </summary>
    public struct Plane
    {
        private Vector3 m_Normal;
        private float m_Distance;

        /// <summary>The plane through inPoint facing inNormal (normalised).</summary>
        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            m_Normal = inNormal.normalized;
            m_Distance = -Vector3.Dot(m_Normal, inPoint);
        }

        public Vector3 normal
        {
            get { return m_Normal; }
            set { m_Normal = value; }
        }

        /// <summary>Signed distance from the plane to the origin, measured against the normal.</summary>
        public float distance
        {
            get { return m_Distance; }
            set { m_Distance = value; }
        }

        /// <summary>Signed distance of point from the plane (positive on the normal's side).</summary>
        public float GetDistanceToPoint(Vector3 point)
        {
            return Vector3.Dot(m_Normal, point) + m_Distance;
        }

        /// <summary>
        /// Where the ray meets the plane: enter is the distance along the ray. False when the ray
        /// is parallel (enter 0) or the plane is behind it (enter negative).
        /// </summary>
        public bool Raycast(Ray ray, out float enter)
        {
            float along = Vector3.Dot(ray.direction, m_Normal);
            float toPlane = -Vector3.Dot(ray.origin, m_Normal) - m_Distance;
            if (Mathf.Approximately(along, 0f))
            {
                enter = 0f;
                return false;
            }
            enter = toPlane / along;
            return enter > 0f;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "(normal:({0:F1}, {1:F1}, {2:F1}), distance:{3:F1})",
                m_Normal.x, m_Normal.y, m_Normal.z, m_Distance);
        }
    }
}
