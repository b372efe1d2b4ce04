namespace GameDesign
{
    /// <summary>
    /// Options of a state, set in its asset. None is read by the game yet.
    /// </summary>
    [System.Flags]
    public enum GDStateFlag
    {
    }
}
