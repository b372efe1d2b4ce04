using System.Collections.Generic;

namespace OnlineServices.Contracts
{
    /// <summary>
    /// The leaderboard entries of the listed players and of the signed-in player, at most MaxEntries.
    /// </summary>
    public class GetFriendsParams
    {
        public string SessionToken;
        public List<PlatformIdEntry> PlatformIds;
        public int MaxEntries;
    }
}
