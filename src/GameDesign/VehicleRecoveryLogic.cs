namespace GameDesign
{
    /// <summary>
    /// Brings a wrecked vehicle back: once the entrant's vehicle is gone or out of play, the
    /// respawn countdown runs from the respawn delay; below zero the vehicle may come back. Held,
    /// the countdown waits.
    /// </summary>
    public class VehicleRecoveryLogic
    {
        public enum EState
        {
            Off,
            Recovering,
        }

        private readonly float m_respawnDelay;
        private EState m_state = EState.Off;
        private float m_respawnCountdownTimer;

        public VehicleRecoveryLogic(float respawnDelay)
        {
            m_respawnDelay = respawnDelay;
        }

        public EState State { get { return m_state; } }

        /// <summary>
        /// Seconds until the vehicle may come back; below zero once it may.
        /// </summary>
        public float RespawnCountdownTimer { get { return m_respawnCountdownTimer; } }

        /// <summary>
        /// Called each frame with the entrant's vehicle (null when it has none).
        /// </summary>
        public void Update(GDVehicleObject vehicle, bool held, float deltaTime)
        {
            if (vehicle != null && vehicle.Status == GDObjectStatus.Active)
            {
                m_state = EState.Off;
            }
            else if (m_state == EState.Off)
            {
                m_state = EState.Recovering;
                m_respawnCountdownTimer = m_respawnDelay;
            }
            else if (!held)
            {
                m_respawnCountdownTimer -= deltaTime;
            }
        }
    }
}
