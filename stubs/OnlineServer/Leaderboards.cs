// Stand-in for the game's web server: progression points and the leaderboards ranked from them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace OnlineServer
{
    /// <summary>
    /// Each player's total of the points added (GameProgression/AddPoints); the leaderboard ranks the
    /// players from 1, most points first (equal totals by platform id).
    /// </summary>
    public sealed class Leaderboards
    {
        private readonly object m_lock = new object();
        private readonly Dictionary<string, int> m_points = new Dictionary<string, int>();

        internal Reply Call(string method, string player, XElement request)
        {
            lock (m_lock)
            {
                switch (method)
                {
                    case "AddPoints":
                        int total;
                        m_points.TryGetValue(player, out total);
                        total += (int?)request.Element("Points") ?? 0;
                        m_points[player] = total;
                        return Reply.Ok(new XElement("AddPointsResult", new XElement("TotalPoints", total)));
                    case "GetElite":
                        int start = Math.Max(1, (int?)request.Element("StartRank") ?? 1);
                        int count = Math.Max(0, (int?)request.Element("NumResults") ?? 0);
                        return Entries(Ranked().Skip(start - 1).Take(count));
                    case "GetFriends":
                        HashSet<string> friends = new HashSet<string>(request.Elements("PlatformIds").Elements("PlatformIdEntry").Select(e => (string)e.Element("PlatformId")));
                        friends.Add(player);
                        int max = Math.Max(0, (int?)request.Element("MaxEntries") ?? 0);
                        return Entries(Ranked().Where(e => friends.Contains(e.Key)).Take(max));
                    case "GetEliteRank":
                        List<KeyValuePair<string, int>> ranked = Ranked();
                        int rank = ranked.FindIndex(e => e.Key == player) + 1;
                        return Reply.Ok(new XElement("UserRank", new XElement("Rank", rank), new XElement("Points", rank > 0 ? ranked[rank - 1].Value : 0)));
                }
            }
            return WebServer.NotFound("Leaderboard", method);
        }

        private List<KeyValuePair<string, int>> Ranked()
        {
            return m_points.OrderByDescending(e => e.Value).ThenBy(e => e.Key, StringComparer.Ordinal).ToList();
        }

        private Reply Entries(IEnumerable<KeyValuePair<string, int>> page)
        {
            List<KeyValuePair<string, int>> ranked = Ranked();
            return Reply.Ok(new XElement("LeaderboardEntries", new XElement("Entries",
                page.Select(e => new XElement("LeaderboardEntry",
                    new XElement("Rank", ranked.FindIndex(r => r.Key == e.Key) + 1),
                    new XElement("PlatformId", e.Key),
                    new XElement("Points", e.Value))))));
        }
    }
}
