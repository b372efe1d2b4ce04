namespace GameDesign
{
    /// <summary>
    /// How a speed given to an object applies: as the new speed, or added to the speed it has.
    /// </summary>
    public enum GDChangeSpeedMode
    {
        Absolute,
        Relative,
    }
}
