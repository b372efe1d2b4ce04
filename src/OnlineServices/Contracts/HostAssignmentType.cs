namespace OnlineServices.Contracts
{
    /// <summary>
    /// How the host of a matched game is chosen. Matchmaking.Matchmake takes it but does not put it
    /// in the request, so the server always picks the group that waited longest.
    /// </summary>
    public enum HostAssignmentType
    {
        Default,
    }
}
