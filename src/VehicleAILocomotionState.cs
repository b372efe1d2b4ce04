/// <summary>
/// A way a battle AI vehicle moves. A state that took over from another can hand control back to
/// it; while it may not be overwritten, only that return (or a forced change) ends it.
/// </summary>
public class VehicleAILocomotionState
{
    private readonly VehicleAILogicBattle m_logic;
    protected VehicleAILocomotionState m_previousState;
    protected bool m_canBeOverwritten = true;

    public VehicleAILocomotionState(VehicleAILogicBattle logic)
    {
        m_logic = logic;
    }

    public bool CanBeOverwritten { get { return m_canBeOverwritten; } }

    /// <summary>
    /// Hands control back to the state this one took over from; nothing for a state that took
    /// over from none.
    /// </summary>
    public void ReturnToPreviousState()
    {
        if (m_previousState == null)
        {
            return;
        }
        VehicleAILocomotionState previous = m_previousState;
        m_previousState = null;
        m_canBeOverwritten = true;
        m_logic.ChangeLocomotionState(previous, true);
    }
}
