/// <summary>
/// An animation of a vehicle's body: the key frames it follows and how hard it is held to them.
/// Errors beyond the maxima are snapped away; smaller ones are corrected by the strengths.
/// </summary>
public class AnimationParams
{
    public VehicleReplicationData m_replicationData;

    /// <summary>
    /// Distance from the key-framed position beyond which the body is placed on it.
    /// </summary>
    public float maxPositionError;

    /// <summary>
    /// Share (0..1) of the gap to the key-framed velocity closed each physics step.
    /// </summary>
    public float velocityCorrectionStrength;

    /// <summary>
    /// Velocity added per unit of distance from the key-framed position (1/s).
    /// </summary>
    public float positionCorrectionStrength;

    /// <summary>
    /// Angle (degrees) from the key-framed orientation beyond which the body is turned onto it.
    /// </summary>
    public float maxOrientationError;

    /// <summary>
    /// Share (0..1) of the angle to the key-framed orientation turned each physics step.
    /// </summary>
    public float orientationCorrectionStrength;

    /// <summary>
    /// Share (0..1) of the gap to the key-framed angular velocity closed each physics step.
    /// </summary>
    public float angVelCorrectionStrength;

    /// <summary>
    /// Limit of the smoothing of the position; negative for none.
    /// </summary>
    public float positionSmoothingLimit;
}
