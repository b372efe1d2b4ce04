/*
 * Client side of the matchmaking service, with static state shared by every caller. Matchmake
 * posts EnterMatchmaking2. On a parsed reply it records the race key and updates the cached
 * average wait times. It also copies identifying fields into m_lastRequestCancellationData, which
 * CancelMatchmaking later posts unchanged, so a cancel refers to the most recent Matchmake. The
 * other methods register a hosted game, list games, register an active game with its players, and
 * send debug text; the last two ignore the reply.
 */
using UnityEngine;

using OnlineServices.Contracts;
using OnlineServices;
using System.Collections.Generic;
using Game;


namespace OnlineServices
{
    /// <summary>
    /// Allows players to find each other on the network.
    /// </summary>
    public static class Matchmaking
    {
        /// <summary>
        /// Set from each parsed EnterMatchmaking2 reply and cleared to null on a failed or
        /// unparsable one; while a request is pending it still holds the previous value.
        /// </summary>
        static string m_lastReceivedRaceKey = null;

        public static string LastReceivedRaceKey
        {
            get { return m_lastReceivedRaceKey; }
        }


        public delegate void OnRegisterGameResult(bool success, string error);
        public delegate void OnGetGamesResult(bool success, string error, GetGamesResult details);
        public delegate void OnMatchmakingResult(bool success, string error, MatchmakingResult details);
        public delegate void OnMatchmakingCancel(bool success, string error);
        /// <summary>
        /// Starts at 30 and changes only when a reply carries a positive ranked average.
        /// </summary>
        public static float m_averageMatchmakingWaitTimeRanked = 30f;

        public static int AverageMatchmakingTimeRanked
        {
            // The int cast truncates, e.g. a cached 45.8 reads as 45.
            get { return (int)(m_averageMatchmakingWaitTimeRanked); }
        }
        public static float m_averageMatchmakingWaitTimeNonRanked = 30f;

        public static int AverageMatchmakingTimeNonRanked
        {
            get { return (int)(m_averageMatchmakingWaitTimeNonRanked); }
        }

        /// <summary>
        /// One shared instance that each Matchmake overwrites field by field and nothing resets; a
        /// CancelMatchmaking before any Matchmake sends it with default field values.
        /// </summary>
        public static CancelMatchmakingParams m_lastRequestCancellationData = new CancelMatchmakingParams();



        public static void RegisterGame(string sessionToken, string host, string gameType, string description, OnRegisterGameResult onReceiveDelegate)
        {
            RegisterServerParams parameters = new RegisterServerParams();

            parameters.SessionToken = sessionToken;
            // RegisterGame, GetGames, Matchmake and RegisterActiveGameWithPlayers all send the
            // same fixed network version 1.
            parameters.NetworkVersion = 1;
            // The host argument is sent as the GroupId.
            parameters.GroupId = host;
            parameters.GameType = gameType;
            parameters.Description = description;

            ServiceCaller.CallServiceMethod(ServiceType.Matchmaking, "RegisterServer", parameters, (success, response) =>
            {
                if (success == true)
                {
                    onReceiveDelegate(true, null);
                }
                else
                {
                    onReceiveDelegate(false, response);
                }
            }, 15);
        }

        public static void GetGames(string sessionToken, string gameType, OnGetGamesResult onReceiveDelegate)
        {
            GetGamesParams parameters = new GetGamesParams();

            parameters.SessionToken = sessionToken;
            parameters.NetworkVersion = 1;
            parameters.GameType = gameType;

            ServiceCaller.CallServiceMethod(ServiceType.Matchmaking, "GetGames", parameters, (success, response) =>
            {
                if (success == true)
                {
                    // A null conversion is treated as a malformed reply and reported as "Bad
                    // Response".
                    GetGamesResult gamesDetails = ServiceCaller.ConvertResponse<GetGamesResult>(response);

                    if (gamesDetails != null)
                    {
                        onReceiveDelegate(true, null, gamesDetails);
                    }
                    else
                    {
                        onReceiveDelegate(false, "Bad Response", null);
                    }
                }
                else
                {
                    onReceiveDelegate(false, response, null);
                }
            }, 15);
        }

        /// <summary>
        /// Returns the RequestWrapper from CallServiceMethod, so the caller can Cancel the local
        /// request; CancelMatchmaking is a separate service call.
        /// </summary>
        public static RequestWrapper Matchmake(
                string sessionToken, 
                string groupLobbyId, 
                string gameLobbyId, 
                string gameType, 
                GameRuleSet ruleSet, 
                RankingType rankingType,
                int groupSize,
                int skillLevel,
                bool ignoreMinimumMatchRequirements,
                HostAssignmentType hostAssignment,
                TimeoutOverrideType timeout,
                OnMatchmakingResult onReceiveDelegate
         )
        {
            EnterMatchmaking2Params parameters = new EnterMatchmaking2Params();

            parameters.SessionToken = sessionToken;

            parameters.GroupLobbyId = groupLobbyId;
            parameters.GameLobbyId = gameLobbyId;

            parameters.NetworkVersion = 1;
     
            parameters.GameType = gameType;

            parameters.GroupSize = groupSize;
            parameters.SkillLevel = skillLevel;

            parameters.RuleSet = ruleSet;
            parameters.Ranking = rankingType;

            parameters.IgnoreMinimumMatchRequirements = ignoreMinimumMatchRequirements;
            parameters.HostAssignment = hostAssignment;
            parameters.Timeout = timeout;

            // cancel info
            m_lastRequestCancellationData.SessionToken = sessionToken;
            // The game lobby id, group size, skill level, host assignment and timeout are not
            // copied; the cancel carries only the session token, group lobby, version, game type,
            // rule set and ranking.
            m_lastRequestCancellationData.GroupLobbyId = groupLobbyId;
            m_lastRequestCancellationData.NetworkVersion = 1;

            m_lastRequestCancellationData.GameType = gameType;

            m_lastRequestCancellationData.RuleSet = ruleSet;
            m_lastRequestCancellationData.Ranking = rankingType;

            // Passes 60 as the timeout, where every other call in this file passes 15.
            return ServiceCaller.CallServiceMethod(ServiceType.Matchmaking, "EnterMatchmaking2", parameters, (success, response) =>
            {
                if (success == true)
                {
                    // Note, it is possible not to get the response you want here,
                    // You need to check if the failure is a matchmaking timeout.
                    MatchmakingResult details = ServiceCaller.ConvertResponse<MatchmakingResult>(response);
                    if (details != null)
                    {
                        m_lastReceivedRaceKey = details.RaceKey;
                        // Only positive averages replace the cached ones, e.g. a reply with 0
                        // leaves the default 30 in place.
                        if (details.AverageWaitTimeRanked > 0)
                        {
                            m_averageMatchmakingWaitTimeRanked = details.AverageWaitTimeRanked;
                        }
                        if (details.AverageWaitTimeNonRanked > 0)
                        {
                            m_averageMatchmakingWaitTimeNonRanked = details.AverageWaitTimeNonRanked;
                        }
                        onReceiveDelegate(true, null, details);
                    }
                    else 
                    {
                        // Cleared so that LastReceivedRaceKey does not report a race from an
                        // earlier match.
                        m_lastReceivedRaceKey = null;
                        onReceiveDelegate(false, "Bad Response", null);
                    }
                }
                else 
                {
                    m_lastReceivedRaceKey = null;
                    onReceiveDelegate(false, response, null);
                }
            }, 60 );
        }

        public static void CancelMatchmaking(OnMatchmakingCancel OnMatchmakingCancelled)
        {
            ServiceCaller.CallServiceMethod(ServiceType.Matchmaking, "CancelMatchmaking", m_lastRequestCancellationData, (success, response) =>
            {
				// The callback is optional; with null, the reply is simply dropped.
				if (OnMatchmakingCancelled != null)
				{
					OnMatchmakingCancelled(success, response);
				}
			}, 15);
        }


        public static void RegisterActiveGameWithPlayers(
                string sessionToken,
                string raceKey,
                string hostPlatformID, 
                string gameLobbyId,
                string gameType,
                GameRuleSet ruleSet,
                RankingType ranking, 
                int team1Size, 
                int team2Size, 
                int secondsItTookToMatchmake, 
                List<string> platformIDs)
        {
            RegisterActiveGameWithPlayersParams parameters = new RegisterActiveGameWithPlayersParams();

            parameters.SessionToken = sessionToken;
            parameters.RaceKey = raceKey;
            parameters.HostPlatformID = hostPlatformID;
            parameters.GameLobbyId = gameLobbyId;

            parameters.NetworkVersion = 1;
            parameters.GameType = gameType;

            parameters.RuleSet = ruleSet;
            parameters.Ranking = ranking;

            parameters.Team1Size = team1Size;
            parameters.Team2Size = team2Size;

            parameters.SecondsItTookToMatchmake = secondsItTookToMatchmake;

            // The ids are joined with commas, e.g. ["a","b"] becomes "a,b"; a null list throws
            // before any request is sent.
            parameters.PlatformIDs = string.Join(",", platformIDs.ToArray());



            // The reply is ignored, so failures are not reported to the caller.
            ServiceCaller.CallServiceMethod(ServiceType.Matchmaking, "RegisterActiveGameWithPlayers", parameters, (success, response) =>
            {
            }, 15);
        }

        public static void DebugMessage(
            string sessionToken,
            string message
            )
        {
            DebugMessageParams parameters = new DebugMessageParams();

            parameters.SessionToken = sessionToken;
            parameters.Message = message;

            // Like the call above, this is sent without reporting the outcome.
            ServiceCaller.CallServiceMethod(ServiceType.Matchmaking, "DebugMessage", parameters, (success, response) =>
            {
            }, 15);
        }           
    }

}
