namespace GameDesign
{
    /// <summary>
    /// The kind of a state, by which all states of a kind can be removed at once.
    /// </summary>
    public enum GDStateType
    {
        Unspecified,

        /// <summary>
        /// A harmful state that cleansing effects may remove.
        /// </summary>
        RemovableDebuff,
    }
}
