using Engine;

/// <summary>
/// The AI of a racing vehicle: it follows a route spline, which branch points may change.
/// </summary>
public class VehicleAILogicRace : VehicleAILogic
{
    /// <summary>
    /// The route the vehicle follows; null until a branch point hands it one.
    /// </summary>
    public AISplineComponent CurrentSpline { get; set; }
}
