// Stand-in for the Unity engine: NetworkServer, the host's side of a network game in this process: the
// connections it serves (the server end of the host's own client, linked in this process, and the
// external ones a transport made), the handlers it registers on each, the players added for the
// connections, spawned on the clients that are ready (the host's own client shares the host's
// objects), and the sending of what the connections gathered, once a frame after the scripts' Update.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine.Networking.NetworkSystem;

namespace UnityEngine.Networking
{
    public static class NetworkServer
    {
        /// <summary>
        /// A spawned object: its behaviour, and the connection and controller id of its player.
        /// </summary>
        private sealed class Spawned
        {
            public NetworkBehaviour Behaviour;
            public NetworkConnection Owner;
            public short PlayerControllerId;
        }

        private static readonly List<NetworkConnection> s_connections = new List<NetworkConnection>();
        private static readonly Dictionary<short, NetworkMessageDelegate> s_handlers = new Dictionary<short, NetworkMessageDelegate>();
        private static readonly List<Spawned> s_spawned = new List<Spawned>();
        private static NetworkConnection s_localClientConnection;
        private static uint s_nextNetId = 1;

        /// <summary>
        /// Set when this process hosts a game (by StartHost, or by the host side).
        /// </summary>
        public static bool active { get; set; }

        /// <summary>
        /// The server end of the host's own client; null when there is none.
        /// </summary>
        public static NetworkConnection localConnection { get; private set; }

        public static ReadOnlyCollection<NetworkConnection> connections
        {
            get { return s_connections.AsReadOnly(); }
        }

        /// <summary>
        /// The handler of that message on every connection served, now and later.
        /// </summary>
        public static void RegisterHandler(short msgType, NetworkMessageDelegate handler)
        {
            s_handlers[msgType] = handler;
            foreach (NetworkConnection connection in s_connections)
            {
                connection.RegisterHandler(msgType, handler);
            }
        }

        /// <summary>
        /// Serves a connection made by a transport; false when it is served already.
        /// </summary>
        public static bool AddExternalConnection(NetworkConnection conn)
        {
            if (s_connections.Contains(conn))
            {
                return false;
            }
            s_connections.Add(conn);
            foreach (KeyValuePair<short, NetworkMessageDelegate> handler in s_handlers)
            {
                conn.RegisterHandler(handler.Key, handler.Value);
            }
            return true;
        }

        public static void RemoveExternalConnection(int connectionId)
        {
            s_connections.RemoveAll(connection => connection.connectionId == connectionId && connection != localConnection);
        }

        /// <summary>
        /// The player object of a connection: it gets the next net id and its connection, the host's
        /// own client sees it at once (its local player when the connection is the host's own), and
        /// every other ready client gets it spawned. False when it has no network behaviour.
        /// </summary>
        public static bool AddPlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId)
        {
            NetworkBehaviour behaviour = player.GetComponent<NetworkBehaviour>();
            if (behaviour == null)
            {
                return false;
            }
            behaviour.netId = new NetworkInstanceId(s_nextNetId++);
            behaviour.isServer = true;
            behaviour.connectionToClient = conn;
            Spawned spawned = new Spawned { Behaviour = behaviour, Owner = conn, PlayerControllerId = playerControllerId };
            s_spawned.Add(spawned);
            behaviour.OnStartServer();
            if (localConnection != null)
            {
                bool own = conn == localConnection;
                behaviour.isClient = true;
                behaviour.isLocalPlayer = own;
                behaviour.hasAuthority = own;
                if (own)
                {
                    behaviour.connectionToServer = s_localClientConnection;
                    ClientScene.SetLocalPlayer(playerControllerId, player);
                }
                behaviour.OnStartClient();
                behaviour.OnSpawnPayloadApplied();
            }
            foreach (NetworkConnection connection in s_connections)
            {
                if (connection != localConnection && connection.isReady)
                {
                    SendSpawn(connection, spawned);
                }
            }
            return true;
        }

        /// <summary>
        /// The client of that connection is ready: it gets every object spawned so far.
        /// </summary>
        public static void SetClientReady(NetworkConnection conn)
        {
            if (conn.isReady)
            {
                return;
            }
            conn.isReady = true;
            if (conn == localConnection)
            {
                return;
            }
            foreach (Spawned spawned in s_spawned)
            {
                if (spawned.Behaviour != null)
                {
                    SendSpawn(conn, spawned);
                }
            }
        }

        /// <summary>
        /// Stops hosting: the spawned objects are destroyed and no connection is served.
        /// </summary>
        public static void Shutdown()
        {
            foreach (Spawned spawned in s_spawned)
            {
                if (spawned.Behaviour != null)
                {
                    Object.Destroy(spawned.Behaviour.gameObject);
                }
            }
            s_spawned.Clear();
            s_connections.Clear();
            s_handlers.Clear();
            localConnection = null;
            s_localClientConnection = null;
            active = false;
        }

        /// <summary>
        /// Host side: carries one spawn to a client copy in this process. The source writes its
        /// initial state, the copy takes the source's netId, reads that state, then is told that
        /// the payload has been applied.
        /// </summary>
        public static void Spawn(NetworkBehaviour source, NetworkBehaviour clientCopy)
        {
            NetworkWriter writer = new NetworkWriter();
            source.OnSerialize(writer, true);
            clientCopy.netId = source.netId;
            clientCopy.OnDeserialize(new NetworkReader(writer.ToArray()), true);
            clientCopy.OnSpawnPayloadApplied();
        }

        /// <summary>
        /// Hosting starts with the host's own client: the server end is served like any connection.
        /// </summary>
        internal static void StartLocal(NetworkConnection serverEnd, NetworkConnection clientEnd)
        {
            active = true;
            localConnection = serverEnd;
            s_localClientConnection = clientEnd;
            AddExternalConnection(serverEnd);
        }

        internal static void Update()
        {
            foreach (NetworkConnection connection in s_connections.ToArray())
            {
                connection.FlushChannels();
            }
        }

        private static void SendSpawn(NetworkConnection conn, Spawned spawned)
        {
            NetworkWriter state = new NetworkWriter();
            spawned.Behaviour.OnSerialize(state, true);
            ObjectSpawnMessage message = new ObjectSpawnMessage();
            message.netId = spawned.Behaviour.netId.Value;
            message.assetId = spawned.Behaviour.GetType().FullName;
            message.isOwner = spawned.Owner == conn;
            message.playerControllerId = spawned.PlayerControllerId;
            message.payload = state.ToArray();
            conn.Send(MsgType.ObjectSpawn, message);
        }
    }
}
