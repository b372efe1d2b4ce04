namespace GameDesign
{
    /// <summary>
    /// Why an object's status changes.
    /// </summary>
    public enum GDStatusChangeType
    {
        SetStatic,
        InstantRespawn,
        OutOfBounds,
    }
}
