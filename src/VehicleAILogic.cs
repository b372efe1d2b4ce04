/// <summary>
/// The AI that drives a vehicle; the game mode decides its kind (racing or battle).
/// </summary>
public abstract class VehicleAILogic
{
}
