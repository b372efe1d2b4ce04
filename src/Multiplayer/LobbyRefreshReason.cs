namespace Multiplayer
{
    /// <summary>
    /// Why a group's member list is rebuilt: the platform's membership changed (the leader acts on
    /// it), or the lobby data the leader writes changed (the other members act on it).
    /// </summary>
    public enum LobbyRefreshReason
    {
        AuthoritativeUpdate,
        DataUpdate,
    }
}
