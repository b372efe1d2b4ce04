/*
 * Two helpers on Unity's Matrix4x4: one writes the translation column in place, and the other
 * reads the rotation back as a quaternion. Both take the matrix by ref, but only SetPosition
 * writes to it.
 */
using UnityEngine;

namespace Engine
{
    /// <summary>
    /// Matrix maths the engine's physics snapshots need.
    /// </summary>
    public static class MatrixHelper
    {
        /// <summary>
        /// Sets the translation column, leaving the rotation and scale part alone.
        /// </summary>
        public static void SetPosition(ref Matrix4x4 matrix, Vector3 position)
        {
            // Unity names elements mRowColumn, so m03, m13 and m23 are the fourth column, where
            // the matrix keeps its translation.
            matrix.m03 = position.x;
            matrix.m13 = position.y;
            matrix.m23 = position.z;
        }

        /// <summary>
        /// The rotation of a rigid matrix (orthonormal 3x3 part).
        /// </summary>
        public static Quaternion QuaternionFromMatrix(ref Matrix4x4 matrix)
        {
            Quaternion q = new Quaternion();
            float trace = matrix.m00 + matrix.m11 + matrix.m22;
            // Each branch divides by the largest of the four components (s is four times it),
            // which keeps the divisor away from zero. For the identity matrix the trace is 3, so s
            // is 4, w is 1 and the rest are 0.
            if (trace > 0.0f)
            {
                float s = Mathf.Sqrt(trace + 1.0f) * 2.0f;
                q.w = 0.25f * s;
                q.x = (matrix.m21 - matrix.m12) / s;
                q.y = (matrix.m02 - matrix.m20) / s;
                q.z = (matrix.m10 - matrix.m01) / s;
            }
            else if (matrix.m00 > matrix.m11 && matrix.m00 > matrix.m22)
            {
                float s = Mathf.Sqrt(1.0f + matrix.m00 - matrix.m11 - matrix.m22) * 2.0f;
                q.w = (matrix.m21 - matrix.m12) / s;
                q.x = 0.25f * s;
                q.y = (matrix.m01 + matrix.m10) / s;
                q.z = (matrix.m02 + matrix.m20) / s;
            }
            else if (matrix.m11 > matrix.m22)
            {
                // A half turn about y has the diagonal (-1, 1, -1): the trace is -1 and m11 is the
                // largest, so this branch runs and gives s 4, y 1 and w 0.
                float s = Mathf.Sqrt(1.0f + matrix.m11 - matrix.m00 - matrix.m22) * 2.0f;
                q.w = (matrix.m02 - matrix.m20) / s;
                q.x = (matrix.m01 + matrix.m10) / s;
                q.y = 0.25f * s;
                q.z = (matrix.m12 + matrix.m21) / s;
            }
            else
            {
                float s = Mathf.Sqrt(1.0f + matrix.m22 - matrix.m00 - matrix.m11) * 2.0f;
                q.w = (matrix.m10 - matrix.m01) / s;
                q.x = (matrix.m02 + matrix.m20) / s;
                q.y = (matrix.m12 + matrix.m21) / s;
                q.z = 0.25f * s;
            }
            // The result is not normalised, so it is a unit quaternion only when the 3x3 part
            // carries no scale; translation plays no part.
            return q;
        }
    }
}
