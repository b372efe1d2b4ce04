using UnityEngine;

namespace Engine
{
    /// <summary>
    /// Helpers on transforms seen as frames.
    /// </summary>
    public static class MatrixUtils
    {
        /// <summary>
        /// The transform's forward and right flattened on the ground (world up) and normalised.
        /// A transform looking straight down or up takes its up as the forward.
        /// </summary>
        public static void ProjectTransformOnGroundUsingUp(ref GenericTransform transform, out Vector3 forward, out Vector3 right)
        {
            Quaternion rotation = transform.Rotation;
            forward = rotation * Vector3.forward;
            forward.y = 0f;
            if (forward.sqrMagnitude < 1e-6f)
            {
                forward = rotation * Vector3.up;
                forward.y = 0f;
            }
            forward = forward.normalized;
            right = Vector3.Cross(Vector3.up, forward);
        }
    }
}
