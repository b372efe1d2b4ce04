namespace GameDesign
{
    /// <summary>
    /// Which machines of a network game run a state's course.
    /// </summary>
    public enum GDNetworkReplication
    {
        /// <summary>
        /// Every machine holding a copy of the object ends the state itself.
        /// </summary>
        Replicated,

        /// <summary>
        /// Only the machine controlling the object ends the state.
        /// </summary>
        LocalOnly,
    }
}
