/*
 * Exercises Steam group membership, P2P transport, control signals, LAN discovery and the XB1
 * group from the local Steam user's side. A remote user added through SteamHost acts as the other
 * machine. Boot starts Steam and the root scene and adds that user. LeadWithOther then has the
 * local user create a lobby and the other user join it, after which tests inspect lobby data,
 * connections and callbacks. Every group callback lands in m_done as its error or "ok", so
 * assertions check both the count and the order of results. Frames are run between steps because
 * creation, joining, approval and packet delivery finish on later updates.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using Engine;
using Multiplayer;
using Multiplayer.ControlSignals;
using Player;
using Steam;
using Steamworks;
using UI;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;
using PlatformID = Player.PlatformID;

namespace Game.Tests
{
    /// <summary>
    /// This machine meets another Steam user (added by the host side, as another machine would be).
    /// </summary>
    public class MultiplayerTests : EngineTest
    {
        /// <summary>
        /// Lobby data key whose value lists approved members as ids, each followed by a colon,
        /// leader first, for example "self:other:".
        /// </summary>
        private const string c_approved = "HostConfirmedMembers";
        /// <summary>
        /// Callback results in arrival order; a null error is recorded as "ok".
        /// </summary>
        private readonly List<string> m_done = new List<string>();
        private SteamRemoteUser m_other;

        private static CSteamID Self { get { return SteamUser.GetSteamID(); } }

        /// <summary>
        /// Marks the launch through Steam before BootCheck, and loads the root scene before adding
        /// the remote user "Other" and taking the group singleton.
        /// </summary>
        private Groups_Steam Boot()
        {
            SteamAPI.MarkLaunchedThroughSteam(true);
            SteamModule.BootCheck();
            GameManager.LoadRootScene(true);
            m_other = SteamHost.AddRemoteUser("Other");
            return Groups_Steam.Instance();
        }

        private void Done(string error, IMultiplayerGroupInfo group)
        {
            m_done.Add(error ?? "ok");
        }

        /// <summary>
        /// Two frames let the lobby be created and report to Done. The other user then joins, and
        /// one frame later the leader has approved it, which shows as the other's id in the
        /// approved list.
        /// </summary>
        private SteamGroupInstance LeadWithOther(SteamGroupInstance group)
        {
            group.CreateGroupIfNecessary(Done);
            RunFrames(2);
            m_other.JoinLobby(new CSteamID(group.LobbyID));
            RunFrames(1);
            return group;
        }

        /// <summary>
        /// Reads the next packet waiting for the other user on a channel and returns the P2P send
        /// type it came with; the sender id is discarded.
        /// </summary>
        private byte[] ReadAtOther(int channel, out EP2PSend type)
        {
            CSteamID sender;
            return m_other.ReadP2PPacket(channel, out sender, out type);
        }

        [Fact]
        public void TheLeaderCreatesTheGroupApprovesWhoEntersAndHandsOverTheLead()
        {
            SteamGroupInstance group = LeadWithOther(Boot().FrontendGroup);
            CSteamID lobby = new CSteamID(group.LobbyID);
            Assert.Equal(new[] { "ok" }, m_done);
            Assert.Equal(ELobbyType.k_ELobbyTypePrivate, SteamHost.GetLobbyType(lobby));
            PlatformID other = new PlatformID(m_other.SteamID.ToString());
            // The leader approves itself and the joiner, each id followed by a colon.
            Assert.Equal(Self + ":" + other + ":", SteamMatchmaking.GetLobbyData(lobby, c_approved));
            Assert.Equal("Other", group.GetGroupMember(other.Value).Name);
            group.ViewProfile(other);
            // Viewing a profile opens the Steam overlay at "steamid:" followed by the id.
            Assert.Equal("steamid:" + other, SteamHost.LastOverlay);

            Assert.Equal(GroupState.IsLeader, group.GetMembershipStatus());
            // The handover takes one frame to show, both in the local status and in
            // PersonaManager's front-end lobby.
            group.MakeLeader(other);
            RunFrames(1);
            Assert.Equal(GroupState.IsMember, group.GetMembershipStatus());
            Assert.True(PersonaManager.Instance().FrontendLobby.IsLobbyLeader(other));

            // Leaving reports to Done straight away, without a frame being run, and empties the
            // member list.
            group.LeaveAndDestroyGroupImmediately(Done);
            Assert.Equal(new[] { "ok", "ok" }, m_done);
            Assert.Empty(group.GetGroupMembers());
        }

        [Fact]
        public void TwoGroupsCreatedInOneFrameEachTakeTheirOwnLobby()
        {
            Groups_Steam groups = Boot();
            // Both creations are issued in the same frame. Each still ends with its own lobby: the
            // front-end lobby is private and the game lobby is invisible.
            groups.FrontendGroup.CreateGroupIfNecessary(Done);
            groups.GameGroup.CreateGroupIfNecessary(Done);
            RunFrames(3);
            Assert.Equal(new[] { "ok", "ok" }, m_done);
            Assert.Equal(ELobbyType.k_ELobbyTypePrivate, SteamHost.GetLobbyType(new CSteamID(groups.FrontendGroup.LobbyID)));
            Assert.Equal(ELobbyType.k_ELobbyTypeInvisible, SteamHost.GetLobbyType(new CSteamID(groups.GameGroup.LobbyID)));
        }

        [Fact]
        public void ChannelsMapToSendTypesAndAKickedMemberIsNoLongerApprovedNorHeard()
        {
            SteamGroupInstance group = LeadWithOther(Boot().GameGroup);
            CSteamID lobby = new CSteamID(group.LobbyID);
            SteamNetworkConnection connection = (SteamNetworkConnection)group.GetConnection(m_other.SteamID.m_SteamID);
            byte error;
            EP2PSend type;
            Assert.Equal(ELobbyType.k_ELobbyTypeInvisible, SteamHost.GetLobbyType(lobby));
            // A send on the unreliable channel succeeds, but the bytes read at the other end
            // differ from those sent because the transport transforms payloads. The P2P send type
            // is Unreliable.
            Assert.True(connection.TransportSend(new byte[] { 1 }, 1, MMNetworkManager.Unreliable, out error));
            Assert.NotEqual(new byte[] { 1 }, ReadAtOther(MMNetworkManager.Unreliable, out type));
            Assert.Equal(EP2PSend.k_EP2PSendUnreliable, type);
            // A 1300-byte payload on the unreliable channel is refused and counted once against
            // GameUnreliable.
            Assert.False(connection.TransportSend(new byte[1300], 1300, MMNetworkManager.Unreliable, out error));
            Assert.Equal(1, connection.GetErrors(CommonChannel.GameUnreliable));

            // After the kick, the approved list holds only the leader, the connection is closed,
            // and the kicked user's packet on channel 0 is never made available.
            group.KickPersona(new PlatformID(m_other.SteamID.ToString()));
            m_other.SendP2PPacket(Self, new byte[] { 1 }, EP2PSend.k_EP2PSendReliable, 0);
            RunFrames(2);
            uint size;
            Assert.Equal(Self + ":", SteamMatchmaking.GetLobbyData(lobby, c_approved));
            Assert.True(connection.IsDisconnected);
            Assert.False(SteamNetworking.IsP2PPacketAvailable(out size, 0));
        }

        [Fact]
        public void AnInviteLaunchJoinsTheLobbyOnceTheLeadExistsAndTheLeaderApproves()
        {
            SteamAPI.MarkLaunchedThroughSteam(true);
            SteamRemoteUser leader = SteamHost.AddRemoteUser("Leader");
            CSteamID lobby = leader.CreateLobby(ELobbyType.k_ELobbyTypePrivate, 3);
            // Puts "+connect_lobby" and the lobby id on the command line before the boot
            // controller handles the first scene.
            SetCommandLine("game", "+connect_lobby", lobby.ToString());
            BootController.OnInitialSceneLoaded();
            RunFrames(2);
            SteamGroupInstance group = Groups_Steam.Instance().FrontendGroup;
            // Without a lead persona the group stays Idle and does not join yet.
            Assert.Equal(SteamGroupInstance.GroupNetworkState.Idle, group.m_currentState);

            // Creating the local lead persona moves the join to WaitingToJoin. It stays there
            // until the leader's approved list names this user.
            PersonaManager.Instance().NewLeadPersona(PersonaManager.ConstructLocalLeadPlatformId(), null);
            RunFrames(3);
            Assert.Equal(SteamGroupInstance.GroupNetworkState.WaitingToJoin, group.m_currentState);
            // The leader writes "leader:self:". Three frames later this user is a member under
            // that leader and the join has been logged.
            leader.SetLobbyData(lobby, c_approved, leader.SteamID + ":" + Self + ":");
            RunFrames(3);

            Assert.Equal(GroupState.IsMember, group.GetMembershipStatus());
            Assert.Equal(leader.SteamID.ToString(), group.GetGroupLeader().PlatformId);
            Assert.Contains(Log, line => line.Contains("Joined the invited lobby " + lobby));
        }

        [Fact]
        public void AJoinerNotApprovedWithinTenSecondsFails()
        {
            SteamGroupInstance group = Boot().GameGroup;
            // The other user's lobby never approves this user, so neither a callback nor
            // membership follows the entry.
            group.JoinGroup(m_other.CreateLobby(ELobbyType.k_ELobbyTypeInvisible, 6).m_SteamID, Done);
            RunFrames(3);
            Assert.Empty(m_done);
            Assert.Equal(GroupState.NotInGroup, group.GetMembershipStatus());

            // 11 s past the entry.
            typeof(GameTime).GetField("s_localTime", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, GameTime.LocalTime + 11);
            // With the local clock 11 s on, the ten-second approval limit has passed. The failure
            // is reported exactly once across two updates.
            group.Update();
            group.Update();
            Assert.Equal(new[] { "Timed out waiting for approval" }, m_done);
        }

        [Fact]
        public void AMembersConnectionCarriesItsChannelsAsP2PPacketsAndItsLossRemovesItsPlayers()
        {
            SteamGroupInstance group = LeadWithOther(Boot().GameGroup);
            // Connections can also be looked up by string, here the other user's id with ":0"
            // appended.
            SteamNetworkConnection connection = (SteamNetworkConnection)group.GetConnection(m_other.SteamID.ToString() + ":0");
            // Gives the connection the host topology before a client wraps it and a handler is
            // registered.
            connection.Initialize("", -1, 1, MMNetworkManager.HostTopology);
            SteamNetworkClient client = new SteamNetworkClient(connection);
            List<string> received = new List<string>();
            connection.RegisterHandler(100, message => received.Add(message.ReadMessage<MMNetworkProxy.CreationParams>().m_newPlatformId));
            MMNetworkProxy.CreationParams sent = new MMNetworkProxy.CreationParams { m_newPlatformId = m_other.SteamID.ToString(), m_npcDescriptionIndex = -1 };
            // The message goes out on the reliable channel as a Reliable P2P packet. Echoing the
            // same bytes back from the other user delivers it to handler 100 and adds its length
            // to GameReliable's received bytes.
            connection.Send(100, sent);
            RunFrames(1);

            EP2PSend type;
            byte[] packet = ReadAtOther(MMNetworkManager.Reliable, out type);
            Assert.Equal(EP2PSend.k_EP2PSendReliable, type);
            m_other.SendP2PPacket(Self, packet, type, MMNetworkManager.Reliable);
            RunFrames(1);
            Assert.Equal(new[] { sent.m_newPlatformId }, received);
            Assert.Equal(packet.Length, connection.GetBytesReceived(CommonChannel.GameReliable));

            // VOIP data has its own channel, arrives unchanged (unlike the unreliable payload in
            // the earlier test) and is sent UnreliableNoDelay.
            connection.SendVOIPData(new byte[] { 7, 8 }, 2);
            Assert.Equal(new byte[] { 7, 8 }, ReadAtOther(SteamNetworkConnection.VOIPChannel, out type));
            Assert.Equal(EP2PSend.k_EP2PSendUnreliableNoDelay, type);

            MMNetworkProxy proxy = new GameObject("Proxy").AddComponent<MMNetworkProxy>();
            NetworkWriter writer = new NetworkWriter();
            sent.Serialize(writer);
            // The proxy is initialised from the serialized creation params and bound to this
            // connection, so the lobby counts it as a member. Disconnecting the client then closes
            // the connection and removes that member.
            proxy.ServerInitialise(0, new NetworkReader(writer.ToArray()));
            proxy.connectionToClient = connection;
            GameLobbyGroup lobby = PersonaManager.Instance().GameLobby;
            lobby.OnNewNetworkProxy(proxy);
            Assert.Equal(1, lobby.MemberCount);
            client.Disconnect();
            Assert.True(connection.IsDisconnected);
            Assert.Equal(0, lobby.MemberCount);
        }

        [Fact]
        public void AQuitSignalOfTheFrontEndLeaderForThisGameQuitsWithItsReason()
        {
            Groups_Steam groups = Boot();
            // Clearing UiServer's singleton makes Instance() build a fresh one, whose pending quit
            // reason reads eNone until a matching signal arrives.
            typeof(UiServer).GetField("s_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            CSteamID lobby = m_other.CreateLobby(ELobbyType.k_ELobbyTypePrivate, 3);
            groups.FrontendGroup.JoinGroup(lobby.m_SteamID, Done);
            RunFrames(2);
            // Approval by the other user, who leads the front end, makes this user a member. The
            // game lobby is then activated with id 77.
            m_other.SetLobbyData(lobby, c_approved, m_other.SteamID + ":" + Self + ":");
            RunFrames(2);
            PersonaManager.Instance().GameLobby.ActivateLobby(null, 77, true);

            foreach (ulong gameLobby in new ulong[] { 76, 77 })
            {
                // A quit for lobby 76 leaves the reason at eNone; only 77, the active game lobby,
                // sets eFEGroupLeadHasQuit. The raw packet goes through TransformForSend because
                // the receiving side reverses that transform.
                byte[] packet = new QuitGameSignal(gameLobby).ToPacket();
                TransportTransform.TransformForSend(packet, packet.Length);
                m_other.SendP2PPacket(Self, packet, EP2PSend.k_EP2PSendReliable, SteamNetworkConnection.GroupControlChannel);
                RunFrames(2);
                Assert.Equal(gameLobby == 77 ? UiServer.AutoQuitReason.eFEGroupLeadHasQuit : UiServer.AutoQuitReason.eNone, UiServer.Instance().PendingAutoQuitReason);
            }

            EP2PSend type;
            // With one other member in the group, sending to all is expected to return 1. The
            // packet read there must be reversed with TransformForReceive before FromPacket can
            // parse it.
            Assert.Equal(1, Groups_Steam.SendControlSignalToAll(groups.FrontendGroup, new QuitGameSignal(77)));
            byte[] sent = ReadAtOther(SteamNetworkConnection.GroupControlChannel, out type);
            TransportTransform.TransformForReceive(sent, sent.Length);
            Assert.Equal(77UL, ((QuitGameSignal)BaseControlSignal.FromPacket(sent)).m_gameLobbyId);
        }

        [Fact]
        public void TheLanBrowserListsAGameUntilItsBroadcastsStopForTenSecondsAndAdvertisesOurs()
        {
            Boot();
            BootConfig.Initialise();
            BootConfig.Instance.UseLANMatchmaking = true;
            int port;
            // Binding port 0 lets the OS pick a free UDP port. The socket is closed before
            // discovery uses that number.
            using (UdpClient probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                port = ((IPEndPoint)probe.Client.LocalEndPoint).Port;
            }
            // Points LAN discovery at that port before the browser is read.
            SetField(UiMatchmaking.Instance(), "m_lanDiscoveryPort", port);
            IServerBrowserProvider browser = UiMatchmaking.Instance().ServerBrowser;
            Assert.IsType<ServerBrowserProvider_LAN>(browser);
            Assert.True(browser.StartGameSearch("Battle"));

            NetworkDiscovery other = new GameObject("OtherMachine").AddComponent<NetworkDiscovery>();
            other.broadcastPort = port;
            other.broadcastData = "Arena 2/6";
            Assert.True(other.Initialize() && other.StartAsServer());
            Pump(() => browser.GetAvailableGames().Count == 1);
            IAvailableGame game = browser.GetAvailableGames()[0];
            Assert.Equal(new[] { "127.0.0.1", "Arena 2/6" }, new[] { game.Host, game.Description });
            other.StopBroadcast();
            // Backdating the last broadcast by 11 s puts it past the ten-second limit, so the game
            // is dropped on the next frame.
            SetField(game, "m_lastReceivedBroadcast", DateTime.UtcNow.AddSeconds(-11));
            RunFrames(1);
            Assert.Empty(browser.GetAvailableGames());
            browser.StopGameSearch();

            Assert.True(other.Initialize() && other.StartAsClient());
            // The roles swap: the other machine listens as a client while the browser advertises
            // "Mine", which is read back as UTF-16 text. UpdateBroadcastData changes what later
            // broadcasts carry.
            Assert.True(browser.StartAdvertisingGame(null, "Mine", "Battle"));
            Pump(() => other.broadcastsReceived.Count == 1);
            Assert.Equal("Mine", Encoding.Unicode.GetString(other.broadcastsReceived["127.0.0.1"].broadcastData));
            browser.UpdateBroadcastData("Mine 2/6");
            Pump(() => Encoding.Unicode.GetString(other.broadcastsReceived["127.0.0.1"].broadcastData) == "Mine 2/6");
            browser.StopAdvertisingGame();
        }

        [Fact]
        public void TheXboxGroupAnswersPlatformNotImplementedAndNothing()
        {
            // Every XB1 group call answers "Platform Not Implemented" at once, and its queries
            // return 0, 0, NotInGroup and false.
            XB1.SignalingGroupInstance group = new XB1.SignalingGroupInstance();
            group.CreateGroupIfNecessary(Done);
            group.JoinGroup(1, Done);
            group.LeaveAndDestroyGroupImmediately(Done);
            Assert.Equal(new[] { "Platform Not Implemented", "Platform Not Implemented", "Platform Not Implemented" }, m_done);
            Assert.Equal(new object[] { 0UL, 0, GroupState.NotInGroup, false }, new object[] { group.GetLobbyID(), group.GetNumConnections(), group.GetMembershipStatus(), group.IsGroupLeader(new PlatformID("1")) });
        }
    }
}
