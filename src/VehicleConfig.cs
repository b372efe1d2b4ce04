using System;

/// <summary>
/// The tuning of a vehicle's simulation that the game reads.
/// </summary>
[Serializable]
public class VehicleConfig
{
    /// <summary>
    /// Extra downward acceleration of the vehicle (units/s²), which a pad boost's arc allows for.
    /// </summary>
    public float m_ExtraGravity = 0.0f;

    /// <summary>
    /// The speed at which the body state's speed tweens reach 1 (units/s).
    /// </summary>
    public float m_MaxSpeed = 40.0f;

    /// <summary>
    /// Below this horizontal speed the body state's low-speed tween rises from 0 to 1 (units/s).
    /// </summary>
    public float m_LowSpeedThreshold = 2.0f;

    /// <summary>
    /// How far under the bottom of its bounds the vehicle looks for the ground it stands on.
    /// </summary>
    public float m_GroundProbeDistance = 1.0f;
}
