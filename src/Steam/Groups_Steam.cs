using Multiplayer;
using Multiplayer.ControlSignals;
using Player;
using Steamworks;
using UnityEngine;

namespace Steam
{
    /// <summary>
    /// The owner of the Steam lobby groups (a module of the root): the front-end group (the party
    /// that goes to matchmaking together; a private lobby friends are invited to) and the game group
    /// (the players of one match; an invisible lobby joined by its id). It routes Steam's lobby
    /// callbacks to the group they belong to, accepts the P2P sessions of lobby members, hands each
    /// frame's incoming packets to the groups, updates the groups, and joins the lobby of an invite
    /// launch (+connect_lobby) with the front-end group once the lead player exists.
    /// </summary>
    public class Groups_Steam : MonoBehaviour
    {
        /// <summary>
        /// A party fills at most one team of the largest online match (three against three).
        /// </summary>
        public const int c_frontendGroupMaxMembers = 3;
        public const int c_gameGroupMaxMembers = MMNetworkManager.c_maxConnections + 1;

        private static Groups_Steam s_instance = null;

        private SteamGroupInstance m_frontendGroup;
        private SteamGroupInstance m_gameGroup;
        private SteamGroupInstance[] m_groups;
        private int[] m_channels;
        private Callback<LobbyCreated_t> m_lobbyCreated;
        private Callback<LobbyEnter_t> m_lobbyEntered;
        private Callback<LobbyChatUpdate_t> m_lobbyChatUpdate;
        private Callback<LobbyDataUpdate_t> m_lobbyDataUpdate;
        private Callback<LobbyKicked_t> m_lobbyKicked;
        private Callback<P2PSessionRequest_t> m_sessionRequest;

        public static Groups_Steam Instance()
        {
            return s_instance;
        }

        public SteamGroupInstance FrontendGroup { get { return m_frontendGroup; } }

        public SteamGroupInstance GameGroup { get { return m_gameGroup; } }

        /// <summary>
        /// True when Steam lists the local user among the lobby's members.
        /// </summary>
        public static bool CheckIsSelfInLobby(ulong lobbyId)
        {
            CSteamID lobby = new CSteamID(lobbyId);
            CSteamID self = SteamUser.GetSteamID();
            int numMembers = SteamMatchmaking.GetNumLobbyMembers(lobby);
            for (int i = 0; i < numMembers; i++)
            {
                if (SteamMatchmaking.GetLobbyMemberByIndex(lobby, i) == self)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Sends the signal on the control channel to every other member the group has a connection
        /// to; the number of members it went to.
        /// </summary>
        public static int SendControlSignalToAll(IMultiplayerGroupInfo group, BaseControlSignal signal)
        {
            byte[] packet = signal.ToPacket();
            CSteamID self = SteamUser.GetSteamID();
            int numSent = 0;
            group.ForAllConnections(connection =>
            {
                SteamNetworkConnection steamConnection = connection as SteamNetworkConnection;
                byte error;
                // The transport transforms the bytes in place, so each member gets its own copy.
                if (steamConnection != null && steamConnection.UserConnectedTo != self &&
                    steamConnection.TransportSend((byte[])packet.Clone(), packet.Length, SteamNetworkConnection.GroupControlChannel, out error))
                {
                    numSent++;
                }
            });
            return numSent;
        }

        void Awake()
        {
            s_instance = this;
            m_frontendGroup = new SteamGroupInstance(c_frontendGroupMaxMembers, false);
            m_gameGroup = new SteamGroupInstance(c_gameGroupMaxMembers, true);
            m_groups = new SteamGroupInstance[] { m_frontendGroup, m_gameGroup };
            m_channels = new int[] { MMNetworkManager.Reliable, MMNetworkManager.Unreliable, SteamNetworkConnection.VOIPChannel, SteamNetworkConnection.GroupControlChannel };
            m_lobbyCreated = Callback<LobbyCreated_t>.Create(OnLobbyCreated);
            m_lobbyEntered = Callback<LobbyEnter_t>.Create(OnLobbyEntered);
            m_lobbyChatUpdate = Callback<LobbyChatUpdate_t>.Create(OnLobbyChatUpdate);
            m_lobbyDataUpdate = Callback<LobbyDataUpdate_t>.Create(OnLobbyDataUpdate);
            m_lobbyKicked = Callback<LobbyKicked_t>.Create(OnLobbyKicked);
            m_sessionRequest = Callback<P2PSessionRequest_t>.Create(OnSessionRequest);
            PersonaManager personaManager = PersonaManager.Instance();
            if (personaManager != null)
            {
                personaManager.FrontendLobby.SetGroup(m_frontendGroup);
            }
        }

        /// <summary>
        /// Steam's callbacks came with GameManager's update; then the packets, the groups and the
        /// invite launch.
        /// </summary>
        void Update()
        {
            ReceivePackets();
            for (int i = 0; i < m_groups.Length; i++)
            {
                m_groups[i].Update();
            }
            JoinInvitedLobby();
        }

        void OnDestroy()
        {
            m_lobbyCreated.Unregister();
            m_lobbyEntered.Unregister();
            m_lobbyChatUpdate.Unregister();
            m_lobbyDataUpdate.Unregister();
            m_lobbyKicked.Unregister();
            m_sessionRequest.Unregister();
            for (int i = 0; i < m_groups.Length; i++)
            {
                m_groups[i].LeaveAndDestroyGroupImmediately(null);
            }
            if (s_instance == this)
            {
                s_instance = null;
            }
        }

        /// <summary>
        /// Every packet waiting on the game's channels goes to the group whose approved member sent
        /// it; the control signals it carries then act for that group. Other packets are dropped.
        /// </summary>
        private void ReceivePackets()
        {
            for (int c = 0; c < m_channels.Length; c++)
            {
                int channel = m_channels[c];
                uint size;
                while (SteamNetworking.IsP2PPacketAvailable(out size, channel))
                {
                    byte[] data = new byte[size];
                    uint numRead;
                    CSteamID sender;
                    if (!SteamNetworking.ReadP2PPacket(data, size, out numRead, out sender, channel))
                    {
                        break;
                    }
                    for (int i = 0; i < m_groups.Length; i++)
                    {
                        if (m_groups[i].HandleDataRead(data, numRead, sender, channel))
                        {
                            CommonNetworkConnection connection = m_groups[i].GetConnection(sender.m_SteamID) as CommonNetworkConnection;
                            if (channel == SteamNetworkConnection.GroupControlChannel && connection != null)
                            {
                                connection.DispatchControlSignals(m_groups[i]);
                            }
                            break;
                        }
                    }
                }
            }
        }

        private void JoinInvitedLobby()
        {
            BootConfig config = BootConfig.Instance;
            PersonaManager personaManager = PersonaManager.Instance();
            if (config == null || string.IsNullOrEmpty(config.LobbyToJoin) || personaManager == null ||
                personaManager.LocalLeadPersona == null || !SteamAPI.IsSteamRunning())
            {
                return;
            }
            string lobby = config.LobbyToJoin;
            config.LobbyToJoin = null;
            ulong lobbyId;
            if (!ulong.TryParse(lobby, out lobbyId))
            {
                MPDebug.LogWarning("The invite launch names no lobby: " + lobby);
                return;
            }
            m_frontendGroup.JoinGroup(lobbyId, OnInvitedLobbyJoined);
        }

        private void OnInvitedLobbyJoined(string error, IMultiplayerGroupInfo group)
        {
            if (error != null)
            {
                MPDebug.LogWarning("Joining the invited lobby failed: " + error);
            }
            else
            {
                Debug.Log("[MP] Joined the invited lobby " + group.GetLobbyID());
            }
        }

        private void OnLobbyCreated(LobbyCreated_t details)
        {
            RouteToGroup(group => group.HandleLobbyCreated(details));
        }

        private void OnLobbyEntered(LobbyEnter_t details)
        {
            RouteToGroup(group => group.HandleLobbyEntered(details));
        }

        private void OnLobbyChatUpdate(LobbyChatUpdate_t details)
        {
            RouteToGroup(group => group.HandleLobbyChatUpdate(details));
        }

        private void OnLobbyDataUpdate(LobbyDataUpdate_t details)
        {
            RouteToGroup(group => group.HandleLobbyDataUpdate(details));
        }

        private void OnLobbyKicked(LobbyKicked_t details)
        {
            RouteToGroup(group => group.HandleKicked(details));
        }

        /// <summary>
        /// Hands a callback to the groups in turn until one takes it (it belongs to that group).
        /// </summary>
        private void RouteToGroup(System.Func<SteamGroupInstance, bool> handle)
        {
            for (int i = 0; i < m_groups.Length; i++)
            {
                if (handle(m_groups[i]))
                {
                    return;
                }
            }
        }

        /// <summary>
        /// A session is accepted when a group takes the user (a member of its lobby).
        /// </summary>
        private void OnSessionRequest(P2PSessionRequest_t request)
        {
            for (int i = 0; i < m_groups.Length; i++)
            {
                if (m_groups[i].HandleSessionRequest(request))
                {
                    SteamNetworking.AcceptP2PSessionWithUser(request.m_steamIDRemote);
                    return;
                }
            }
        }
    }
}
