namespace OnlineServices.Contracts
{
    /// <summary>
    /// Whether a matchmaking request is for a ranked game; the server keeps an average wait time for
    /// each.
    /// </summary>
    public enum RankingType
    {
        Ranked,
        NonRanked,
    }
}
