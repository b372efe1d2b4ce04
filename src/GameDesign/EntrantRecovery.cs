using Gameplay;

namespace GameDesign
{
    /// <summary>
    /// The recovery of an entrant's vehicle: its recovery logic, whether recovery is held (while
    /// the player picks another car) and the car the vehicle comes back as.
    /// </summary>
    public class EntrantRecovery
    {
        /// <summary>
        /// Seconds from a wreck until the vehicle may come back.
        /// </summary>
        public const float c_respawnDelay = 3f;

        private readonly GDEntrantObject m_entrant;
        private readonly VehicleRecoveryLogic m_recoveryLogic = new VehicleRecoveryLogic(c_respawnDelay);
        private bool m_preventRecovery;
        private VehicleChoice m_pendingVehicleChange;

        public EntrantRecovery(GDEntrantObject entrant)
        {
            m_entrant = entrant;
        }

        public VehicleRecoveryLogic RecoveryLogic { get { return m_recoveryLogic; } }

        public VehicleRecoveryLogic.EState State { get { return m_recoveryLogic.State; } }

        /// <summary>
        /// The car chosen for the next respawn; null for the same car.
        /// </summary>
        public VehicleChoice PendingVehicleChange { get { return m_pendingVehicleChange; } }

        public void SetPreventRecovery(bool prevent)
        {
            m_preventRecovery = prevent;
        }

        public void SetPendingVehicleChange(VehicleChoice vehicleChoice)
        {
            m_pendingVehicleChange = vehicleChoice;
        }

        /// <summary>
        /// Called each frame by the entrant.
        /// </summary>
        public void Update(float deltaTime)
        {
            m_recoveryLogic.Update(m_entrant.Vehicle, m_preventRecovery, deltaTime);
        }
    }
}
