namespace OnlineServices.Contracts
{
    /// <summary>
    /// One ranked player: Rank counts from 1 over all players, highest points first.
    /// </summary>
    public class LeaderboardEntry
    {
        public int Rank;
        public string PlatformId;
        public int Points;
    }
}
