/// <summary>
/// The AI of a battle vehicle: it moves in one locomotion state at a time, its default roaming or
/// fleeing, which level actions may make it take.
/// </summary>
public class VehicleAILogicBattle : VehicleAILogic
{
    private readonly VehicleAILocomotionState m_locStateDefault;
    private readonly VehicleAILocomotionStateFleeing m_locStateFleeing;
    private VehicleAILocomotionState m_locomotionState;

    public VehicleAILogicBattle()
    {
        m_locStateDefault = new VehicleAILocomotionState(this);
        m_locStateFleeing = new VehicleAILocomotionStateFleeing(this);
        m_locomotionState = m_locStateDefault;
    }

    public VehicleAILocomotionState LocomotionState { get { return m_locomotionState; } }

    public VehicleAILocomotionStateFleeing LocStateFleeing { get { return m_locStateFleeing; } }

    /// <summary>
    /// Moves into the state, unless the current one may not be overwritten and the change is not
    /// forced.
    /// </summary>
    public void ChangeLocomotionState(VehicleAILocomotionState state, bool force)
    {
        if (!force && !m_locomotionState.CanBeOverwritten)
        {
            return;
        }
        m_locomotionState = state;
    }
}
