namespace OnlineServices
{
    /// <summary>
    /// The web services the game calls; each has its own base address (ServiceURLs.GetURL).
    /// </summary>
    public enum ServiceType
    {
        ServerStatus,
        CDN,
        Account,
        Configuration,
        GameProgression,
        Leaderboard,
        Matchmaking,
        Egonet,
    }
}
