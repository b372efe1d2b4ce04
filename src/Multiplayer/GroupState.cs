namespace Multiplayer
{
    /// <summary>
    /// The local player's place in a platform group.
    /// </summary>
    public enum GroupState
    {
        NotInGroup,
        IsLeader,
        IsMember,
    }
}
