namespace Multiplayer
{
    /// <summary>
    /// The events of a platform group (a lobby of players who play together).
    /// </summary>
    public interface IMultiplayerGroupEvents
    {
        /// <summary>
        /// The group's member list was rebuilt.
        /// </summary>
        public delegate void OnGroupMembersChangedDelegate();

        /// <summary>
        /// A request on the group finished: error is null on success.
        /// </summary>
        public delegate void OnCompletionDelegate(string error, IMultiplayerGroupInfo group);
    }
}
