// Stand-in for the game's web server: matchmaking (a queue per game type, rule set, ranking and
// network version, answered as a long poll), the playlists offered, the started games and the browser
// of registered games.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace OnlineServer
{
    /// <summary>
    /// A group whose queue has a started game with room for it joins that game, on the team with
    /// fewer players. Otherwise it waits in its queue until the waiting groups hold MinimumPlayers
    /// players, or one of them accepts fewer; then all of them are matched into one game: the group
    /// that waited longest hosts, each group joins the team with fewer players. A group still waiting
    /// after Timeout gets an error, and so does a cancelled one.
    /// </summary>
    public sealed class Matchmaker
    {
        private sealed class Entry
        {
            public string Queue;
            public bool Ranked;
            public string GroupLobbyId;
            public string GameLobbyId;
            public int GroupSize;
            public bool IgnoreMinimum;
            public DateTime Entered;
            public readonly TaskCompletionSource<XElement> Result = new TaskCompletionSource<XElement>(TaskCreationOptions.RunContinuationsAsynchronously);
        }

        private readonly object m_lock = new object();
        private readonly List<Entry> m_waiting = new List<Entry>();
        private readonly Dictionary<bool, List<double>> m_waits = new Dictionary<bool, List<double>> { { true, new List<double>() }, { false, new List<double>() } };
        private readonly Dictionary<string, Dictionary<string, string>> m_games = new Dictionary<string, Dictionary<string, string>>();
        private long m_sessions;

        public int MinimumPlayers = 2;

        /// <summary>
        /// The players a game holds at most (the game lobby's maximum).
        /// </summary>
        public int MaximumPlayers = 6;

        /// <summary>
        /// Under the game's 60 s request timeout, so that a long wait ends with the server's answer.
        /// </summary>
        public TimeSpan Timeout = TimeSpan.FromSeconds(50);

        /// <summary>
        /// The started games as registered (the request's fields by name; the team sizes count the
        /// groups that joined since), and the debug messages.
        /// </summary>
        public readonly List<Dictionary<string, string>> ActiveGames = new List<Dictionary<string, string>>();

        public readonly List<string> DebugMessages = new List<string>();

        public int WaitingGroups
        {
            get { lock (m_lock) { return m_waiting.Count; } }
        }

        internal Task<Reply> Call(string method, string player, XElement request)
        {
            switch (method)
            {
                case "EnterMatchmaking2":
                    return Enter(request);
                case "CancelMatchmaking":
                    return Task.FromResult(Cancel(request));
                case "RegisterActiveGameWithPlayers":
                    lock (m_lock)
                    {
                        ActiveGames.Add(request.Elements().ToDictionary(e => e.Name.LocalName, e => e.Value));
                    }
                    return Task.FromResult(new Reply(200, ""));
                case "DebugMessage":
                    lock (m_lock)
                    {
                        DebugMessages.Add(player + ": " + (string)request.Element("Message"));
                    }
                    return Task.FromResult(new Reply(200, ""));
                case "RegisterServer":
                    return Task.FromResult(RegisterServer(request));
                case "GetGames":
                    return Task.FromResult(GetGames(request));
                case "GetPlaylists":
                    return Task.FromResult(Reply.Ok(new XElement("GetPlaylistsResult", new XElement("Playlists", Playlists()))));
            }
            return Task.FromResult(WebServer.NotFound("Matchmaking", method));
        }

        /// <summary>
        /// Ends every wait with an error (the server stops).
        /// </summary>
        internal void Stop()
        {
            lock (m_lock)
            {
                foreach (Entry entry in m_waiting)
                {
                    entry.Result.TrySetResult(Error("Server stopped"));
                }
                m_waiting.Clear();
            }
        }

        private static readonly string[] s_queueFields = { "GameType", "RuleSet", "Ranking", "NetworkVersion" };

        private static string QueueOf(XElement request)
        {
            return string.Join("|", s_queueFields.Select(name => (string)request.Element(name)));
        }

        private async Task<Reply> Enter(XElement request)
        {
            Entry entry = new Entry();
            entry.Queue = QueueOf(request);
            entry.Ranked = (string)request.Element("Ranking") == "Ranked";
            entry.GroupLobbyId = (string)request.Element("GroupLobbyId");
            entry.GameLobbyId = (string)request.Element("GameLobbyId");
            entry.GroupSize = Math.Max(1, (int?)request.Element("GroupSize") ?? 1);
            entry.IgnoreMinimum = (bool?)request.Element("IgnoreMinimumMatchRequirements") ?? false;
            entry.Entered = DateTime.UtcNow;
            lock (m_lock)
            {
                XElement joined = JoinActiveGame(entry);
                if (joined != null)
                {
                    return Reply.Ok(joined);
                }
                m_waiting.Add(entry);
                TryMatch(entry.Queue);
            }
            Task finished = await Task.WhenAny(entry.Result.Task, Task.Delay(Timeout)).ConfigureAwait(false);
            lock (m_lock)
            {
                if (finished != entry.Result.Task && m_waiting.Remove(entry))
                {
                    entry.Result.TrySetResult(Error("Matchmaking timed out"));
                }
            }
            return Reply.Ok(await entry.Result.Task.ConfigureAwait(false));
        }

        private void TryMatch(string queue)
        {
            List<Entry> groups = m_waiting.Where(e => e.Queue == queue).ToList();
            if (groups.Sum(e => e.GroupSize) < MinimumPlayers && !groups.Any(e => e.IgnoreMinimum))
            {
                return;
            }
            DateTime now = DateTime.UtcNow;
            long session = ++m_sessions;
            string raceKey = "race-" + session + "-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            int[] teamPlayers = new int[2];
            List<XElement> groupElements = new List<XElement>();
            foreach (Entry entry in groups)
            {
                int team = teamPlayers[1] < teamPlayers[0] ? 2 : 1;
                teamPlayers[team - 1] += entry.GroupSize;
                groupElements.Add(new XElement("MatchmakingGroup",
                    new XElement("GroupLobbyId", entry.GroupLobbyId),
                    new XElement("GameLobbyId", groups[0].GameLobbyId),
                    new XElement("GroupSize", entry.GroupSize),
                    new XElement("Team", team),
                    new XElement("IsHost", entry == groups[0])));
                m_waits[entry.Ranked].Add((now - entry.Entered).TotalSeconds);
                m_waiting.Remove(entry);
            }
            foreach (Entry entry in groups)
            {
                entry.Result.TrySetResult(new XElement("MatchmakingResult",
                    new XElement("SessionId", session),
                    new XElement("RaceKey", raceKey),
                    new XElement("Groups", groupElements),
                    AverageWaits()));
            }
        }

        /// <summary>
        /// The first started game of the group's queue with room for it takes the group into its team
        /// with fewer players; null when none has room.
        /// </summary>
        private XElement JoinActiveGame(Entry entry)
        {
            foreach (Dictionary<string, string> game in ActiveGames)
            {
                int team1 = int.Parse(game["Team1Size"]), team2 = int.Parse(game["Team2Size"]);
                if (string.Join("|", s_queueFields.Select(name => game[name])) != entry.Queue || team1 + team2 + entry.GroupSize > MaximumPlayers)
                {
                    continue;
                }
                int team = team2 < team1 ? 2 : 1;
                game["Team" + team + "Size"] = ((team == 1 ? team1 : team2) + entry.GroupSize).ToString();
                return new XElement("MatchmakingResult",
                    new XElement("RaceKey", game["RaceKey"]),
                    new XElement("InProgressGameToJoin",
                        new XElement("HostPlatformID", game["HostPlatformID"]),
                        new XElement("RaceKey", game["RaceKey"]),
                        new XElement("GameLobbyId", game["GameLobbyId"]),
                        new XElement("Team", team)),
                    AverageWaits());
            }
            return null;
        }

        /// <summary>
        /// The average wait of the matched groups, per ranking; 0 (no estimate) before any match.
        /// </summary>
        private object[] AverageWaits()
        {
            return new object[]
            {
                new XElement("AverageWaitTimeRanked", (float)(m_waits[true].Count > 0 ? m_waits[true].Average() : 0.0)),
                new XElement("AverageWaitTimeNonRanked", (float)(m_waits[false].Count > 0 ? m_waits[false].Average() : 0.0)),
            };
        }

        private XElement Error(string error)
        {
            return new XElement("MatchmakingResult", new XElement("Error", error), AverageWaits());
        }

        /// <summary>
        /// Takes the group out of its queue; its wait ends with an error.
        /// </summary>
        private Reply Cancel(XElement request)
        {
            string queue = QueueOf(request);
            string group = (string)request.Element("GroupLobbyId");
            lock (m_lock)
            {
                foreach (Entry entry in m_waiting.Where(e => e.Queue == queue && e.GroupLobbyId == group).ToList())
                {
                    m_waiting.Remove(entry);
                    entry.Result.TrySetResult(Error("Matchmaking cancelled"));
                }
            }
            return new Reply(200, "");
        }

        /// <summary>
        /// Quick and ranked playlists of each kind of match (race and elimination on the tracks,
        /// battle on the arenas, random on both) and one battle event with a mutator, of the shipped
        /// levels, modes and vehicles.
        /// </summary>
        private static List<XElement> Playlists()
        {
            string[] tracks = { "Track1", "Track2" };
            string[] arenas = { "Arena1", "Arena2" };
            List<XElement> playlists = new List<XElement>();
            foreach (string type in new[] { "quick", "ranked" })
            {
                playlists.Add(Playlist(type, "race", new[] { "Race" }, tracks));
                playlists.Add(Playlist(type, "battle", new[] { "CaptureTheFlag", "TeamDeathmatch", "KingOfTheHill" }, arenas));
                playlists.Add(Playlist(type, "elimination", new[] { "Elimination" }, tracks));
                playlists.Add(Playlist(type, "random", new[] { "Race", "Elimination", "CaptureTheFlag", "TeamDeathmatch" }, tracks.Concat(arenas).ToArray()));
            }
            playlists.Add(Playlist("event", "random", new[] { "Bounty", "BombDelivery" }, arenas,
                new XElement("PlaylistMutator", new XElement("Name", "UltimateChargeModifier"), new XElement("Parameter1", 2))));
            return playlists;
        }

        /// <summary>
        /// The special event that the event playlist plays: the localisation keys of its title and
        /// description.
        /// </summary>
        internal static XElement CurrentEvent()
        {
            return new XElement("GetCurrentEventResult", new XElement("CurrentEvent",
                new XElement("TitleLocString", "lng_event_ultimate_charge_title"),
                new XElement("DescriptionLocString", "lng_event_ultimate_charge_description")));
        }

        private static XElement Playlist(string type, string subType, string[] modes, string[] levels, params XElement[] mutators)
        {
            string[] vehicles = { "Vehicle1", "Vehicle2", "Vehicle3", "Vehicle4", "Vehicle5", "Vehicle6" };
            return new XElement("Playlist", new XElement("Type", type), new XElement("SubType", subType),
                new XElement("GameModes", modes.Select(m => new XElement("string", m))),
                new XElement("Levels", levels.Select(l => new XElement("string", l))),
                new XElement("Vehicles", vehicles.Select(v => new XElement("string", v))),
                new XElement("Mutators", mutators));
        }

        private Reply RegisterServer(XElement request)
        {
            string browser = (string)request.Element("GameType") + "|" + (string)request.Element("NetworkVersion");
            lock (m_lock)
            {
                Dictionary<string, string> games;
                if (!m_games.TryGetValue(browser, out games))
                {
                    games = m_games[browser] = new Dictionary<string, string>();
                }
                games[(string)request.Element("GroupId") ?? ""] = (string)request.Element("Description") ?? "";
            }
            return Reply.Ok(new XElement("RegisterServerResult"));
        }

        private Reply GetGames(XElement request)
        {
            string browser = (string)request.Element("GameType") + "|" + (string)request.Element("NetworkVersion");
            lock (m_lock)
            {
                Dictionary<string, string> games;
                m_games.TryGetValue(browser, out games);
                return Reply.Ok(new XElement("GetGamesResult", new XElement("Games",
                    (games ?? new Dictionary<string, string>()).Select(g => new XElement("AvailableGame", new XElement("GroupId", g.Key), new XElement("Description", g.Value))))));
            }
        }
    }
}
