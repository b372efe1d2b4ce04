namespace OnlineServices.Contracts
{
    /// <summary>
    /// How the host of a matched game is chosen, sent with the matchmaking request. Default leaves it
    /// to the server, which picks the group that waited longest.
    /// </summary>
    public enum HostAssignmentType
    {
        Default,
    }
}
