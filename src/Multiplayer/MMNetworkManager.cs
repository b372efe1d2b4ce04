using Engine.DataAccessSystem;
using Multiplayer.ControlSignals;
using Player;
using Steam;
using UnityEngine;
using UnityEngine.Networking;

namespace Multiplayer
{
    /// <summary>
    /// The game's network manager: the root's manager of network games. A host serves the game
    /// group's other members over their platform connections and adds a network proxy for each
    /// player that a client sends; a client joins the game of the group's leader over its
    /// connection. Every player's proxy is spawned on every machine, where it binds to its persona.
    /// </summary>
    public class MMNetworkManager : NetworkManager
    {
        /// <summary>
        /// The most connections a host takes: the other players of the largest online match (six).
        /// </summary>
        public const int c_maxConnections = 5;

        /// <summary>
        /// The channels of every game connection: reliable in order, and unreliable.
        /// </summary>
        public static readonly HostTopology HostTopology;
        public static readonly int Reliable;
        public static readonly int Unreliable;

        private IMultiplayerGroupInfo m_gameGroup;
        private int m_nextConnectionId = 1;

        static MMNetworkManager()
        {
            ConnectionConfig config = new ConnectionConfig();
            Reliable = config.AddChannel(QosType.ReliableSequenced);
            Unreliable = config.AddChannel(QosType.Unreliable);
            HostTopology = new HostTopology(config, c_maxConnections);
        }

        /// <summary>
        /// A connection was lost: the host serves it no more, and the players who came over it
        /// leave the game lobby.
        /// </summary>
        public static void HandleDisconnect(NetworkConnection connection)
        {
            NetworkServer.RemoveExternalConnection(connection.connectionId);
            PersonaManager personaManager = PersonaManager.Instance();
            if (personaManager != null)
            {
                personaManager.GameLobby.RemoveMembersOfConnection(connection);
            }
        }

        public static bool IsHost
        {
            get { return NetworkServer.active; }
        }

        /// <summary>
        /// Hosts the game of the group: the server starts with this machine's own client, whose
        /// local players are added at once; the members' connections are served from then on.
        /// </summary>
        public void StartHostGame(IMultiplayerGroupInfo group)
        {
            m_gameGroup = group;
            NetworkClient localClient = StartHost();
            NetworkServer.RegisterHandler((short)MessageType.ClientPersonaUpdated_NetShared, OnClientPersonaUpdated);
            AddLocalPlayers(localClient.connection);
        }

        /// <summary>
        /// Joins the game hosted by the group's leader, over the group's connection to it: the
        /// local players ask to be added, and the host's match settings are taken when they come.
        /// </summary>
        public void StartClientGame(IMultiplayerGroupInfo group)
        {
            m_gameGroup = group;
            NetworkConnection toHost = group.GetConnection(group.GetGroupLeader().PlatformId);
            toHost.Initialize(string.Empty, -1, 0, HostTopology);
            toHost.RegisterHandler((short)MessageType.HostLevelLoadingUpdated_NetShared, OnHostLevelLoadingUpdated);
            toHost.RegisterHandler((short)MessageType.ClientPersonaUpdated_NetShared, OnClientPersonaUpdated);
            Gameplay.LevelFlowSystem.Instance().ListenTo(toHost);
            UseExternalClient(new SteamNetworkClient(toHost));
            AddLocalPlayers(toHost);
        }

        /// <summary>
        /// Leaves the network game (the level was left). A host or a front-end group lead who quits
        /// first tells the others, with the game lobby's id: the host its game group, the lead its
        /// front-end group. Then the network stops, and the game lobby and its group are left.
        /// </summary>
        public void LeaveGame(bool quit)
        {
            if (m_gameGroup == null)
            {
                return;
            }
            PersonaManager personas = PersonaManager.Instance();
            Persona lead = personas.LocalLeadPersona;
            QuitGameSignal signal = new QuitGameSignal(personas.GameLobby.LobbyID);
            if (quit && IsHost)
            {
                Groups_Steam.SendControlSignalToAll(m_gameGroup, signal);
            }
            if (quit && lead != null && personas.FrontendLobby.IsLobbyLeader(lead.PlatformID))
            {
                Groups_Steam.SendControlSignalToAll(Groups_Steam.Instance().FrontendGroup, signal);
            }
            if (IsHost)
            {
                StopHost();
            }
            else
            {
                StopClient();
            }
            m_gameGroup.LeaveAndDestroyGroupImmediately(null);
            m_gameGroup = null;
            personas.GameLobby.ShutdownLobby(null);
        }

        /// <summary>
        /// A client's player asks to join: a remote client first gets the match settings; then a
        /// proxy holding the creation data it sent is added for its connection, and the client is
        /// told the data of the players already there and the level flow's state.
        /// </summary>
        public override void OnServerAddPlayer(NetworkConnection conn, short playerControllerId, NetworkReader extraMessageReader)
        {
            if (conn != NetworkServer.localConnection)
            {
                DataAccessManager settings = LevelLoadingContext.Instance().DataManager;
                settings.Write(DataAccessPropertyFlags.NetworkShared, false);
                conn.Send((short)MessageType.HostLevelLoadingUpdated_NetShared, NetworkShared(settings).NetworkDataBlob);
            }
            GameObject player = Instantiate(playerPrefab);
            player.SetActive(true);
            player.GetComponent<MMNetworkProxy>().ServerInitialise(playerControllerId, extraMessageReader);
            NetworkServer.AddPlayerForConnection(conn, player, playerControllerId);
            if (conn != NetworkServer.localConnection)
            {
                GameLobbyGroup lobby = PersonaManager.Instance().GameLobby;
                for (int i = 0; i < lobby.MemberCount; ++i)
                {
                    Persona member = lobby.GetMemberByArrayIndex(i);
                    if (member.NetworkProxy != null && member.NetworkProxy.connectionToClient != conn)
                    {
                        member.DataManager.Write(DataAccessPropertyFlags.NetworkShared, false);
                        conn.Send((short)MessageType.ClientPersonaUpdated_NetShared, NetworkShared(member.DataManager).NetworkDataBlob);
                    }
                }
                Gameplay.LevelFlow flow = Gameplay.LevelFlow.Instance();
                if (flow != null && flow.CurrentState != Gameplay.ELevelFlowState.Invalid)
                {
                    conn.Send(Gameplay.LevelFlowSystem.c_stateChangeMessage, new Gameplay.LevelFlowMessage(Gameplay.LevelFlowSystem.Instance().StartLevelFlowStateChangeMessage(flow.CurrentState).ToArray()));
                }
            }
        }

        /// <summary>
        /// Each local persona asks for its player, its index as controller id.
        /// </summary>
        private static void AddLocalPlayers(NetworkConnection toHost)
        {
            ClientScene.Ready(toHost);
            PersonaManager personas = PersonaManager.Instance();
            for (short i = 0; i < personas.GetPersonaCount(); ++i)
            {
                ClientScene.AddPlayer(toHost, i, MMNetworkProxy.GetCreationMessageToSend(personas.GetPersonaByIndex(i), i));
            }
        }

        /// <summary>
        /// A persona sent its network-shared data from its machine: the remote member of that
        /// network id takes it; the host passes it on to its other clients.
        /// </summary>
        private static void OnClientPersonaUpdated(NetworkMessage message)
        {
            DONetworked.NetworkDataMessage data = message.ReadMessage<DONetworked.NetworkDataMessage>();
            GameLobbyGroup lobby = PersonaManager.Instance().GameLobby;
            for (int i = 0; i < lobby.MemberCount; ++i)
            {
                Persona member = lobby.GetMemberByArrayIndex(i);
                if (!member.IsLocal && member.NetworkInstanceId.Value == data.NetId)
                {
                    NetworkShared(member.DataManager).Receive(data);
                }
            }
            for (int i = 0; IsHost && i < NetworkServer.connections.Count; ++i)
            {
                NetworkConnection client = NetworkServer.connections[i];
                if (client != null && client != message.conn && client != NetworkServer.localConnection)
                {
                    client.Send((short)MessageType.ClientPersonaUpdated_NetShared, data);
                }
            }
        }

        private static void OnHostLevelLoadingUpdated(NetworkMessage message)
        {
            NetworkShared(LevelLoadingContext.Instance().DataManager).Receive(message.ReadMessage<DONetworked.NetworkDataMessage>());
        }

        private static DONetworked NetworkShared(DataAccessManager data)
        {
            return (DONetworked)data.DataObjectArray[(int)DataObjectTypes.NetworkShared];
        }

        /// <summary>
        /// The proxy every player is made from (there are no prefab assets: it is made here,
        /// inactive).
        /// </summary>
        void Awake()
        {
            playerPrefab = new GameObject("MMNetworkProxy");
            playerPrefab.SetActive(false);
            playerPrefab.AddComponent<MMNetworkProxy>();
            playerPrefab.transform.SetParent(transform, false);
        }

        /// <summary>
        /// The host serves each live connection of the game group's other members.
        /// </summary>
        void Update()
        {
            if (IsHost && m_gameGroup != null)
            {
                m_gameGroup.ForAllConnections(ServeConnection);
            }
        }

        private void ServeConnection(NetworkConnection connection)
        {
            SteamNetworkConnection member = connection as SteamNetworkConnection;
            if (member != null && member.UserConnectedTo != Steamworks.SteamUser.GetSteamID() && !member.IsDisconnected && !NetworkServer.connections.Contains(member))
            {
                member.Initialize(string.Empty, -1, m_nextConnectionId++, HostTopology);
                NetworkServer.AddExternalConnection(member);
            }
        }
    }
}
