using System.Collections.Generic;

namespace OnlineServices.Contracts
{
    /// <summary>
    /// A page of the leaderboard, in rank order.
    /// </summary>
    public class LeaderboardEntries
    {
        public List<LeaderboardEntry> Entries;
    }
}
