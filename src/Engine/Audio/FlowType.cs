namespace Engine.Audio
{
    /// <summary>
    /// The music flows: the title screen, the front end, and a race or battle with its clock
    /// running (vehicle selection at the start) or held (a car change during play).
    /// </summary>
    public enum FlowType
    {
        PressStartScreen,
        FrontEnd,
        FlowType_Race_Active,
        FlowType_Race_Inactive,
    }
}
