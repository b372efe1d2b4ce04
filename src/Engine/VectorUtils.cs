using UnityEngine;

namespace Engine
{
    /// <summary>
    /// Vector maths the game's aiming works with.
    /// </summary>
    public static class VectorUtils
    {
        /// <summary>
        /// The heading of the vector seen from above, in degrees from 0 to 360: 0 along +Z, 90 along
        /// +X (a turn about Y, as Quaternion.Euler(0, angle, 0) makes it). Its height is ignored.
        /// </summary>
        public static float AngleOfVectorInZXPlane(Vector3 vector)
        {
            return (Mathf.Atan2(vector.x, vector.z) * Mathf.Rad2Deg).Mod(360.0f);
        }

        /// <summary>
        /// The unit vector of that heading seen from above, in degrees: 0 along +Z, 90 along +X (the
        /// inverse of <see cref="AngleOfVectorInZXPlane"/>).
        /// </summary>
        public static Vector3 CreateUnitVectorInZXPlane(float angle)
        {
            float radians = angle * Mathf.Deg2Rad;
            return new Vector3(Mathf.Sin(radians), 0.0f, Mathf.Cos(radians));
        }

        /// <summary>
        /// The vector less its part along the plane's normal (a unit vector).
        /// </summary>
        public static Vector3 ProjectVectorOnPlane(Vector3 vector, Vector3 planeNormal)
        {
            return vector - planeNormal * Vector3.Dot(vector, planeNormal);
        }
    }
}
