namespace Engine
{
    /// <summary>
    /// The machine that the states' transition conditions, shaped
    /// <c>bool (StateMachine sender, out int priority)</c>, are given as their sender.
    /// </summary>
    public class StateMachine
    {
    }
}
