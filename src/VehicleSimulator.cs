using UnityEngine;

/// <summary>
/// The vehicle's simulation as far as the game reads it: the state of its body, taken from the
/// rigidbody each physics step, and its tuning.
/// </summary>
public class VehicleSimulator
{
    private readonly VehicleConfig m_config;
    private readonly BodyState m_bodyState = new BodyState();
    private bool m_wasReset = true;

    public VehicleSimulator(VehicleConfig config)
    {
        m_config = config;
    }

    public BodyState getBodyState()
    {
        return m_bodyState;
    }

    public VehicleConfig getVehicleConfig()
    {
        return m_config;
    }

    /// <summary>
    /// Takes the body's state for the step, with its speeds measured against the config's top
    /// speed and low-speed threshold and relative to the platform it stands on (null for none).
    /// The first step seeds the derived velocity from the body's own.
    /// </summary>
    public void updateFromRigidBody(Rigidbody rigidbody, GameDesign.GDMovingPlatform platform)
    {
        m_bodyState.m_maxSpeed = m_config.m_MaxSpeed;
        m_bodyState.m_lowSpeedThreshold = m_config.m_LowSpeedThreshold;
        m_bodyState.SetRelativeToMovingPlatform(platform);
        m_bodyState.updateFromRigidBody(rigidbody, m_wasReset);
        m_wasReset = false;
    }
}
