/*
 * Plain data classes that give the field layout of matchmaking requests and responses. SerializeAs
 * sets the name RestSharp's serialisers use for each request class. The result classes receive
 * converted response bodies, and their Error field carries any message text from the server.
 * Matchmaking fills the parameter objects and reads the results.
 */
using System.Collections.Generic;
using RestSharp.Serializers;

namespace OnlineServices.Contracts
{
    [SerializeAs(Name = "RegisterActiveGame")]
    public class RegisterActiveGameParams
    {
        public string SessionToken;
        public string RaceKey;
        public string HostPlatformID;
        public string GameLobbyId;
        public int NetworkVersion;
        public string GameType;
        public GameRuleSet RuleSet;
        public RankingType Ranking;
        public int Team1Size;
        public int Team2Size;
        /// <summary>
        /// A whole number of seconds, passed through unchanged from the caller of
        /// RegisterActiveGameWithPlayers.
        /// </summary>
        public int SecondsItTookToMatchmake;
    }

    [SerializeAs(Name = "RegisterActiveGameWithPlayers")]
    public class RegisterActiveGameWithPlayersParams
    {
        public string SessionToken;
        public string RaceKey;
        public string HostPlatformID;
        public string GameLobbyId;
        public int NetworkVersion;
        public string GameType;
        public GameRuleSet RuleSet;
        public RankingType Ranking;
        public int Team1Size;
        public int Team2Size;
        public int SecondsItTookToMatchmake;
        /// <summary>
        /// A single comma-joined string rather than a list;
        /// Matchmaking.RegisterActiveGameWithPlayers builds it with string.Join.
        /// </summary>
        public string PlatformIDs;
    }

    [SerializeAs(Name = "DebugMessage")]
    public class DebugMessageParams
    {
        public string SessionToken;
        public string Message;
    }

    public class AvailableGame
    {
        public string GroupId;
        public string Description;
    }

    public class RegisterServerResult
    {
        public string Error;
    }

    public class GetGamesResult
    {
        public string Error;
        public List<AvailableGame> Games;
    }

    public class MatchmakingGroup
    {
        public string GroupLobbyId;
        public string GameLobbyId;
        public int GroupSize;
        public int Team;
        public bool IsHost;
    }

    public class InProgressGame
    {
        public string HostPlatformID;
        public string RaceKey;
        public string GameLobbyId;
        public int Team;
    }

    public class MatchmakingResult
    {
        public string Error;
        /// <summary>
        /// Sent back as a long, unlike the string keys used for lobbies and races.
        /// </summary>
        public long SessionId;
        public string RaceKey;
        public List<MatchmakingGroup> Groups;
        public InProgressGame InProgressGameToJoin;
        /// <summary>
        /// Matchmaking copies these wait-time averages into its cached values only when they are
        /// greater than zero, so a zero or missing value keeps the previous figure.
        /// </summary>
        public float AverageWaitTimeRanked;
        public float AverageWaitTimeNonRanked;
    }
}
