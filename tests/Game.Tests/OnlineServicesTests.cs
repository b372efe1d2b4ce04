/*
 * Calls the client-side online service wrappers (sign-in, server status and configuration,
 * leaderboards, matchmaking, analytics) against the WebServer held by OnlineServerFixture. Each
 * test checks both the callbacks and what the server recorded. That one server, and whatever it
 * holds, lives across every test in the class, so each test signs in under its own platform ids.
 * The constructor points ServiceURLs.Port at the server, and tests that aim elsewhere restore it
 * in finally. Results arrive through callbacks, so each call is followed by Pump until its result
 * is set.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Engine;
using OnlineServer;
using OnlineServices;
using OnlineServices.Contracts;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The stand-in web server, one for the whole class.
    /// </summary>
    public sealed class OnlineServerFixture : IDisposable
    {
        public readonly WebServer Server = new WebServer();

        /// <summary>
        /// xUnit calls Dispose after the class's last test has run.
        /// </summary>
        public void Dispose()
        {
            Server.Dispose();
        }
    }

    public class OnlineServicesTests : EngineTest, IClassFixture<OnlineServerFixture>
    {
        private readonly WebServer m_server;

        public OnlineServicesTests(OnlineServerFixture fixture)
        {
            m_server = fixture.Server;
            // xUnit builds a new test class instance for each test, so every test starts with the
            // port aimed at the shared server.
            ServiceURLs.Port = m_server.Port;
            GameManager.LoadRootScene(true);
        }

        private static void LaunchThroughSteam()
        {
            Steamworks.SteamAPI.MarkLaunchedThroughSteam(true);
            Assert.True(Steam.SteamModule.BootCheck());
        }

        /// <summary>
        /// Launches through Steam first, waits for the sign-in callback, fails the test if sign-in
        /// reports failure, and returns the session token that later calls need.
        /// </summary>
        private static string SignIn(string platformId)
        {
            LaunchThroughSteam();
            bool? signedIn = null;
            Account.SignIn(platformId, (success, error) => signedIn = success);
            Pump(() => signedIn != null);
            Assert.True(signedIn.Value);
            return Account.SessionToken;
        }

        [Fact]
        public void StatusAndCdnEnvironmentFileComeFromTheServer()
        {
            OnlineServiceStatus status = null;
            string environment = null;

            ServerStatusService.GetServerStatus((success, error, details) => status = details);
            ServerStatusService.GetCDNEnvironmentFile((success, error, file) => environment = file);
            Pump(() => status != null && environment != null);

            Assert.True(status.ServerStatus.accessible && status.Egonet.enabled);
            // The CDN environment file's content is expected to be the name of the SIT server
            // type.
            Assert.Equal(ServerType.SIT.ToString(), environment);
        }

        [Fact]
        public void SignedInTheServerValuesFillTheConfigurationWithSkinsUnpaid()
        {
            string refused = null;
            // A sign-in before the Steam launch is refused with the server's text.
            Account.SignIn("cfg", (success, error) => refused = error);
            Pump(() => refused != null);
            Assert.Equal("Platform token refused", refused);

            string token = SignIn("cfg");
            ServerValues values = null;
            ServerConfigurationService.GetServerValues(token, (success, error, details) => values = details);
            Pump(() => values != null);

            int value;
            // Once the server's values are loaded, the Steam DLC skin entry reads 0, and the
            // Invalid key is not found.
            Assert.True(ServerConfiguration.GetValue(ServerConfiguration.KnowValues.Config_DLCSkin1Available_Steam, out value) && value == 0);
            Assert.False(ServerConfiguration.GetValue(ServerConfiguration.KnowValues.Invalid, out value));
        }

        [Fact]
        public void AddedPointsRankTheEliteFriendsAndOwnRank()
        {
            List<int> totals = new List<int>();
            string first = SignIn("lb-a");
            // Totals accumulate per account: lb-a gets 50, then 50 + 30 = 80, and lb-b gets 120.
            GameProgression.AddPoints(new AddPointsParams() { SessionToken = first, Points = 50 }, (success, error, result) => totals.Add(result.TotalPoints));
            Pump(() => totals.Count == 1);
            GameProgression.AddPoints(new AddPointsParams() { SessionToken = first, Points = 30 }, (success, error, result) => totals.Add(result.TotalPoints));
            Pump(() => totals.Count == 2);
            string second = SignIn("lb-b");
            GameProgression.AddPoints(new AddPointsParams() { SessionToken = second, Points = 120 }, (success, error, result) => totals.Add(result.TotalPoints));
            Pump(() => totals.Count == 3);
            Assert.Equal(new[] { 50, 80, 120 }, totals);

            LeaderboardEntries elite = null;
            LeaderboardEntries friends = null;
            UserRank rank = null;
            // With lb-b on 120 and lb-a on 80, the elite call with 2 and 1 is expected to return
            // only lb-a, second by points. lb-a's own rank is 2, with 80 points.
            Leaderboard.GetElite(second, 2, 1, (success, error, details) => elite = details);
            // Friends come back highest points first, and an id with no account is left out.
            Leaderboard.GetFriends(first, new List<string>() { "lb-b", "nobody" }, (success, error, details) => friends = details);
            Leaderboard.GetEliteRank(first, (success, error, details) => rank = details);
            Pump(() => elite != null && friends != null && rank != null);

            Assert.Equal("lb-a", Assert.Single(elite.Entries).PlatformId);
            Assert.Equal(new[] { "lb-b", "lb-a" }, friends.Entries.ConvertAll(e => e.PlatformId));
            Assert.Equal(new[] { 2, 80 }, new[] { rank.Rank, rank.Points });
        }

        [Fact]
        public void MatchmakingMatchesWaitingGroupsAndCancels()
        {
            string token = SignIn("mm");
            MatchmakingResult host = null;
            MatchmakingResult guest = null;
            Matchmaking.Matchmake(token, "1001", "2001", "Race", GameRuleSet.Race, RankingType.NonRanked, 1, 0, false, HostAssignmentType.Default, TimeoutOverrideType.Default, (success, error, details) => host = details);
            // The first request waits on the server as one group and gets no answer while no
            // second group exists.
            Pump(() => m_server.Matchmaking.WaitingGroups == 1);
            RunFrames(5);
            Assert.Null(host);

            Matchmaking.Matchmake(token, "1002", "2002", "Race", GameRuleSet.Race, RankingType.NonRanked, 1, 0, false, HostAssignmentType.Default, TimeoutOverrideType.Default, (success, error, details) => guest = details);
            // A second request of the same kind answers both with the same race key, with the
            // groups listed in arrival order.
            Pump(() => host != null && guest != null);

            Assert.Equal(host.RaceKey, guest.RaceKey);
            Assert.Equal(new[] { "1001", "1002" }, host.Groups.ConvertAll(g => g.GroupLobbyId));

            bool answered = false;
            bool? cancelled = null;
            RequestWrapper request = Matchmaking.Matchmake(token, "1003", "2003", "Battle", GameRuleSet.Battle, RankingType.Ranked, 1, 0, false, HostAssignmentType.Default, TimeoutOverrideType.Default, (success, error, details) => answered = true);
            Pump(() => m_server.Matchmaking.WaitingGroups == 1);
            // Cancelling both the local request and the server-side matchmaking leaves no waiting
            // group, and the cancelled request's callback never runs.
            request.Cancel();
            Matchmaking.CancelMatchmaking((success, error) => cancelled = success);
            Pump(() => cancelled != null);
            RunFrames(5);
            Assert.True(cancelled.Value);
            Assert.False(answered);
            Assert.Equal(0, m_server.Matchmaking.WaitingGroups);
        }

        [Fact]
        public void StartedGamesDebugMessagesAndRegisteredGamesReachTheServer()
        {
            string token = SignIn("host");
            bool? registered = null;
            GetGamesResult games = null;

            // The active-game and debug calls return no result, so the later wait also checks the
            // server's records for them.
            Matchmaking.RegisterActiveGameWithPlayers(token, "race-x", "host", "2001", "Race", GameRuleSet.Race, RankingType.Ranked, 1, 1, 12, new List<string>() { "host", "guest" });
            Matchmaking.DebugMessage(token, "lobby full");
            Matchmaking.RegisterGame(token, "host", "Battle", "Arena, 2 players", (success, error) => registered = success);
            Pump(() => registered != null);
            Matchmaking.GetGames(token, "Battle", (success, error, details) => games = details);
            Pump(() => games != null && m_server.Matchmaking.ActiveGames.Count == 1 && m_server.Matchmaking.DebugMessages.Count == 1);

            // Player ids are sent comma-joined, and the debug message is prefixed with the
            // sender's platform id.
            Assert.Equal("host,guest", m_server.Matchmaking.ActiveGames[0]["PlatformIDs"]);
            Assert.Equal("host: lobby full", m_server.Matchmaking.DebugMessages[0]);
            Assert.Equal("Arena, 2 players", Assert.Single(games.Games).Description);
        }

        [Fact]
        public void AnalyticsLoginNeedsTheSteamTicketThenTheRaceStartIsSent()
        {
            bool? loggedIn = null;
            // Without a sign-in, the login fails at once, before any frame runs.
            EgonetStats.Login("Driver", success => loggedIn = success);
            Assert.False(loggedIn);

            SignIn("analytics");
            loggedIn = null;
            EgonetStats.Login("Driver", success => loggedIn = success);
            Pump(() => loggedIn != null);
            Assert.Contains("Driver", m_server.Egonet.LoggedIn);

            EgonetStats.SetPendingData(new EgonetStats.StatsRequest() { EventType = "Ranked", SizeOfGroup = 2, GameType = "Race", Vehicle = "Buggy" });
            // Sending clears the pending data straight away. The event reaches the server later,
            // named RaceStart and carrying the analytics session id.
            EgonetStats.SendPendingData();
            Assert.Null(EgonetStats.m_pendingData);
            Pump(() => m_server.Egonet.Events.Count == 1);

            Dictionary<string, object> sent = Assert.Single(m_server.Egonet.Events);
            Assert.Equal(new object[] { "RaceStart", 2, "Buggy", Account.AnalyticsSessionId }, new[] { sent["Name"], sent["SizeOfGroup"], sent["Vehicle"], sent["SessionId"] });
        }

        [Fact]
        public void ErrorStatusesPassTheServersTextAndClearTheRaceKey()
        {
            string rankError = null;
            string matchError = null;
            Leaderboard.GetEliteRank("not-a-session", (success, error, details) => rankError = error);
            // Both services pass the server's error text through unchanged, and a failed matchmake
            // leaves no race key behind.
            Matchmaking.Matchmake("not-a-session", "1", "2", "Race", GameRuleSet.Race, RankingType.Ranked, 1, 0, true, HostAssignmentType.Default, TimeoutOverrideType.Default, (success, error, details) => matchError = error);
            Pump(() => rankError != null && matchError != null);

            Assert.Equal("Invalid session token", rankError);
            Assert.Equal(rankError, matchError);
            Assert.Null(Matchmaking.LastReceivedRaceKey);
        }

        [Fact]
        public void ServerThatDoesNotAnswerFailsTheCall()
        {
            // The listener accepts connections but never replies, so the call can only time out;
            // the final 1 matches the expected "Timed out after 1 s".
            TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            int silentPort = ((IPEndPoint)silent.LocalEndpoint).Port;
            try
            {
                string timedOut = null;
                ServiceURLs.Port = silentPort;
                ServiceCaller.CallServiceMethod(ServiceType.Leaderboard, "GetEliteRank", new GetEliteRankParams(), (success, response) => timedOut = success ? "answered" : response, 1);
                Pump(() => timedOut != null);
                Assert.StartsWith("Timed out after 1 s", timedOut);

                // Once the listener is stopped nothing answers on the port, so the status call
                // fails with a non-empty error.
                silent.Stop();
                string refused = null;
                ServerStatusService.GetServerStatus((success, error, details) => refused = success ? "answered" : error);
                Pump(() => refused != null);
                Assert.False(string.IsNullOrEmpty(refused) || refused == "answered");
            }
            finally
            {
                // Restores the shared port even when an assertion throws.
                silent.Stop();
                ServiceURLs.Port = m_server.Port;
            }
        }

        [Fact]
        public void ReplyThatDoesNotConvertIsABadResponse()
        {
            HttpListener garbage = new HttpListener();
            int port = FreePort();
            garbage.Prefixes.Add("http://127.0.0.1:" + port + "/");
            garbage.Start();
            // Answers every request with a non-XML body while the listener stays open.
            Task.Run(async () =>
            {
                while (garbage.IsListening)
                {
                    HttpListenerContext context = await garbage.GetContextAsync();
                    byte[] body = Encoding.UTF8.GetBytes("not xml");
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            });
            try
            {
                ServiceURLs.Port = port;
                string eliteError = null;
                Leaderboard.GetElite("token", 1, 10, (success, error, details) => eliteError = error);
                Pump(() => eliteError != null);
                // A reply that cannot be converted is reported as "Bad Response".
                Assert.Equal("Bad Response", eliteError);
            }
            finally
            {
                garbage.Close();
                ServiceURLs.Port = m_server.Port;
            }
        }
    }
}
