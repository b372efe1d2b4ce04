/// <summary>
/// The battle AI running away (from a hazard, a stronger rival).
/// </summary>
public class VehicleAILocomotionStateFleeing : VehicleAILocomotionState
{
    public VehicleAILocomotionStateFleeing(VehicleAILogicBattle logic) : base(logic)
    {
    }

    /// <summary>
    /// Prepares the state to take over from the previous one. Set up again while already fleeing,
    /// it keeps the state it will return to.
    /// </summary>
    public void Setup(VehicleAILocomotionState previousState, bool canBeOverwritten)
    {
        if (previousState != this)
        {
            m_previousState = previousState;
        }
        m_canBeOverwritten = canBeOverwritten;
    }
}
