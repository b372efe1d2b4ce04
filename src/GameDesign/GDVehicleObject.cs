using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// A vehicle: the body its physics component simulates and draws, and the AI that may drive it.
    /// It belongs to the entrant that drives it (its owner) and plays in that entrant's team.
    /// </summary>
    public class GDVehicleObject : GDObject
    {
        private GDVehiclePhysicsComponent m_vehiclePhysics;
        private GDVehicleAIComponent m_vehicleAI;

        public GDVehiclePhysicsComponent VehiclePhysics { get { return m_vehiclePhysics; } }
        public GDVehicleAIComponent VehicleAI { get { return m_vehicleAI; } }

        /// <summary>
        /// The entrant driving the vehicle: its owner.
        /// </summary>
        public GDEntrantObject Entrant { get { return Owner; } }

        /// <summary>
        /// The team of the vehicle's entrant; null without an entrant or teams.
        /// </summary>
        public Gameplay.Team Team { get { return Entrant != null ? Entrant.Team : null; } }

        /// <summary>
        /// True while the vehicle is wrecked: it is kept, inactive, until it comes back.
        /// </summary>
        public bool IsDestroyed { get { return Status == GDObjectStatus.Inactive; } }

        public void SetVelocity(Vector3 velocity, ref GDContext context)
        {
            m_vehiclePhysics.Rigidbody.velocity = velocity;
        }

        /// <summary>
        /// A vehicle always has its physics and AI components: those of its prefab, else new ones.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            m_vehiclePhysics = GetComponent<GDVehiclePhysicsComponent>();
            if (m_vehiclePhysics == null)
            {
                m_vehiclePhysics = gameObject.AddComponent<GDVehiclePhysicsComponent>();
            }
            m_vehicleAI = GetComponent<GDVehicleAIComponent>();
            if (m_vehicleAI == null)
            {
                m_vehicleAI = gameObject.AddComponent<GDVehicleAIComponent>();
            }
        }
    }
}
