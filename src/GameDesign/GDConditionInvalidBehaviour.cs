namespace GameDesign
{
    /// <summary>
    /// What a condition answers when an object it needs is missing or of the wrong kind.
    /// </summary>
    public enum GDConditionInvalidBehaviour
    {
        IgnoreAndReturnFalse,
        IgnoreAndReturnTrue,
        WarnAndReturnFalse,
        WarnAndReturnTrue,
    }
}
