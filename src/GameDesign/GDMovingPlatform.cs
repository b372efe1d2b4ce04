using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// An object that carries others as it moves (a lift, a ferry); world FX played on it move with
    /// it.
    /// </summary>
    public class GDMovingPlatform : GDObject
    {
        /// <summary>
        /// The velocity of the platform's surface at the world point: its body's velocity plus the
        /// turn about the body (v + w x r); zero for a platform without a rigidbody.
        /// </summary>
        public Vector3 GetVelocityAtPoint(Vector3 worldPoint)
        {
            Rigidbody body = GetRigidBody();
            if (body == null)
            {
                return Vector3.zero;
            }
            return body.velocity + Vector3.Cross(body.angularVelocity, worldPoint - body.position);
        }
    }
}
