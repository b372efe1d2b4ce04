namespace GameDesign
{
    /// <summary>
    /// One object of a context, as <see cref="GDContext.SelectObject"/> picks it.
    /// </summary>
    public enum GDObjectSelectorSingle
    {
        CurrentTarget,
        Owner,
        CurrentObject,
        CurrentAggressor,
    }
}
