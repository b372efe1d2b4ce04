namespace GameDesign
{
    /// <summary>
    /// Why a state ends.
    /// </summary>
    public enum GDRemoveStateMode
    {
        /// <summary>
        /// It ran its course (its time or its stacks ran out).
        /// </summary>
        Expired,

        /// <summary>
        /// It cleared itself because what it needs is gone (a linked object, a target).
        /// </summary>
        Clear,

        /// <summary>
        /// Game design removed it (an action, the other side of a link).
        /// </summary>
        Gameplay,
    }
}
