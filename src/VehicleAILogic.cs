/// <summary>
/// The AI that drives a vehicle; the game mode decides its kind (racing or battle).
/// </summary>
public abstract class VehicleAILogic
{
    /// <summary>
    /// The AI's steering, -1 to 1, of opposite sign to a player's (positive turns left).
    /// </summary>
    public float Steering { get; protected set; }

    /// <summary>
    /// Where the AI points the stick (x across, z ahead), for vehicles steered like a twin-stick.
    /// </summary>
    public UnityEngine.Vector3 TwinStickSteeringVector { get; protected set; }
}
