// Stand-in for the Unity engine: ContactPoint (where two colliders touch).
namespace UnityEngine
{
    /// <summary>
    /// A point where two colliders touch; the normal points from the other collider toward this one.
    /// </summary>
    public struct ContactPoint
    {
        private Vector3 m_Point;
        private Vector3 m_Normal;

        internal ContactPoint(Vector3 point, Vector3 normal)
        {
            m_Point = point;
            m_Normal = normal;
        }

        public Vector3 point { get { return m_Point; } }
        public Vector3 normal { get { return m_Normal; } }
    }
}
