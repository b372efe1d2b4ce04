namespace Gameplay.CountdownService
{
    /// <summary>
    /// A level flow state that drives the start lights.
    /// </summary>
    public interface ILevelFlowStateCountdownService
    {
        EStartSequenceLights GetCountdownState();
    }
}
