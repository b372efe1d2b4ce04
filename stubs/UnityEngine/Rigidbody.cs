// Stand-in for the Unity engine: Rigidbody. Nothing is simulated beyond the physics step moving it by its
// velocity: it keeps its velocities, and a force changes them at once by the plain formulas of its ForceMode
// over one physics step.
namespace UnityEngine
{
    public sealed class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }

        /// <summary>
        /// The body's pose is its transform's world pose.
        /// </summary>
        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public Quaternion rotation
        {
            get { return transform.rotation; }
            set { transform.rotation = value; }
        }

        /// <summary>
        /// Local centre of mass, kept as set (the pivot by default).
        /// </summary>
        public Vector3 centerOfMass { get; set; }

        /// <summary>
        /// Principal moments of inertia in the body's axes, kept as set (unit by default).
        /// </summary>
        public Vector3 inertiaTensor { get; set; } = Vector3.one;
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1.0f;

        /// <summary>
        /// Kept as set; the physics step does not slow the body.
        /// </summary>
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;

        /// <summary>
        /// A kinematic body is not moved by the physics step (its scripts move it).
        /// </summary>
        public bool isKinematic { get; set; }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            velocity += VelocityChange(force, mode);
        }

        /// <summary>
        /// A force away from the centre, falling linearly to nothing at the radius (no fall-off for a
        /// radius of 0). The centre is moved down by upwardsModifier, which lifts the push.
        /// </summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
        {
            Vector3 centre = explosionPosition - Vector3.up * upwardsModifier;
            Vector3 away = transform.position - centre;
            float distance = away.magnitude;
            if (explosionRadius > 0.0f && distance > explosionRadius)
            {
                return;
            }
            float falloff = explosionRadius > 0.0f ? 1.0f - distance / explosionRadius : 1.0f;
            AddForce(away.normalized * explosionForce * falloff, mode);
        }

        /// <summary>
        /// The force at a point away from the centre of mass also turns the body (inertia taken as
        /// the mass).
        /// </summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - transform.position, force), mode);
        }

        public void AddTorque(Vector3 torque, ForceMode mode)
        {
            angularVelocity += VelocityChange(torque, mode);
        }

        private Vector3 VelocityChange(Vector3 force, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force: return force * (Time.fixedDeltaTime / mass);
                case ForceMode.Acceleration: return force * Time.fixedDeltaTime;
                case ForceMode.Impulse: return force / mass;
                default: return force;
            }
        }
    }
}
