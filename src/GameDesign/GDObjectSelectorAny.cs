namespace GameDesign
{
    /// <summary>
    /// A set of objects of a context, as <see cref="GDContext.SelectObjects"/> lists them.
    /// </summary>
    public enum GDObjectSelectorAny
    {
        OwnedObjects,
        CurrentObject,
        CurrentTarget,
        IntersectingObjects,
    }
}
