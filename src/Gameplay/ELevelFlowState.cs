namespace Gameplay
{
    /// <summary>
    /// The states of a level's flow, in the order a match goes through them. Init is first (0);
    /// Invalid, the state before the flow starts, is last.
    /// </summary>
    public enum ELevelFlowState
    {
        Init = 0,
        VehicleSelection,
        Intro,
        Starting,
        Playing,
        Finishing,
        Outro,
        Invalid,
    }
}
