using UnityEngine;

namespace Engine
{
    /// <summary>
    /// A pose held by value: position, rotation and scale. Made from a Transform it holds the world
    /// pose; CopyToLocal and CopyFromLocal move it to and from a Transform's local pose.
    /// </summary>
    public struct GenericTransform
    {
        public static readonly GenericTransform Identity = new GenericTransform(Vector3.zero, Quaternion.identity, Vector3.one);

        private Vector3 m_position;
        private Quaternion m_rotation;
        private Vector3 m_scale;

        public GenericTransform(Vector3 position, Quaternion rotation, Vector3 scale)
        {
            m_position = position;
            m_rotation = rotation;
            m_scale = scale;
        }

        /// <summary>
        /// The world pose of the transform.
        /// </summary>
        public GenericTransform(Transform transform) : this(transform.position, transform.rotation, transform.lossyScale)
        {
        }

        /// <summary>
        /// The object's pose as cached for the frame.
        /// </summary>
        public GenericTransform(GameDesign.GDObject obj) : this(obj.CachedPosition, obj.CachedRotation, obj.CachedScale)
        {
        }

        public Vector3 Position
        {
            get { return m_position; }
            set { m_position = value; }
        }

        public Quaternion Rotation
        {
            get { return m_rotation; }
            set { m_rotation = value; }
        }

        public Vector3 Scale
        {
            get { return m_scale; }
            set { m_scale = value; }
        }

        public Vector3 Right
        {
            get { return m_rotation * Vector3.right; }
        }

        public Vector3 Up
        {
            get { return m_rotation * Vector3.up; }
        }

        /// <summary>
        /// A point of this pose's space in the outer space: scaled, rotated, then moved.
        /// </summary>
        public Vector3 TransformPoint(Vector3 point)
        {
            return m_position + m_rotation * Vector3.Scale(m_scale, point);
        }

        /// <summary>
        /// A point of the outer space in this pose's space (the inverse of TransformPoint).
        /// </summary>
        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 local = Quaternion.Inverse(m_rotation) * (point - m_position);
            return new Vector3(local.x / m_scale.x, local.y / m_scale.y, local.z / m_scale.z);
        }

        public void CopyToLocal(Transform transform)
        {
            transform.localPosition = m_position;
            transform.localRotation = m_rotation;
            transform.localScale = m_scale;
        }

        public void CopyFromLocal(Transform transform)
        {
            m_position = transform.localPosition;
            m_rotation = transform.localRotation;
            m_scale = transform.localScale;
        }
    }
}
