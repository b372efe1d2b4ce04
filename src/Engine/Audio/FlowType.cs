namespace Engine.Audio
{
    /// <summary>
    /// The audio flows (the mix of the part of the game shown).
    /// </summary>
    public enum FlowType
    {
        PressStartScreen,
        FrontEnd,
    }
}
