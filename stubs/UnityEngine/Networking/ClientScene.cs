// Stand-in for the Unity engine: ClientScene, the client's side of a network game: its ready connection,
// its local player slots, the prefabs it spawns from and the objects the host spawned on it.
using System.Collections.Generic;
using UnityEngine.Networking.NetworkSystem;

namespace UnityEngine.Networking
{
    public static class ClientScene
    {
        private static readonly List<PlayerController> s_localPlayers = new List<PlayerController>();
        private static readonly Dictionary<string, GameObject> s_prefabs = new Dictionary<string, GameObject>();
        private static readonly Dictionary<NetworkInstanceId, NetworkBehaviour> s_spawned = new Dictionary<NetworkInstanceId, NetworkBehaviour>();
        private static NetworkConnection s_readyConnection;

        /// <summary>
        /// The connection to the host once the client is ready; else null.
        /// </summary>
        public static NetworkConnection readyConnection { get { return s_readyConnection; } }

        /// <summary>
        /// The local player slots, indexed by player controller id; a removed one is invalid.
        /// </summary>
        public static List<PlayerController> localPlayers { get { return s_localPlayers; } }

        /// <summary>
        /// Marks the connection ready (it becomes the ready connection) and tells the host, which
        /// then spawns its objects on this client.
        /// </summary>
        public static bool Ready(NetworkConnection conn)
        {
            if (!conn.isReady)
            {
                conn.Send(MsgType.Ready, new EmptyMessage());
            }
            conn.isReady = true;
            s_readyConnection = conn;
            return true;
        }

        /// <summary>
        /// Asks the host for a player of that controller id; the extra message goes with the request.
        /// </summary>
        public static bool AddPlayer(NetworkConnection readyConn, short playerControllerId, MessageBase extraMessage)
        {
            NetworkWriter writer = new NetworkWriter();
            extraMessage.Serialize(writer);
            AddPlayerMessage message = new AddPlayerMessage();
            message.playerControllerId = playerControllerId;
            message.msgData = writer.ToArray();
            message.msgSize = message.msgData.Length;
            return readyConn.Send(MsgType.AddPlayer, message);
        }

        /// <summary>
        /// The host's objects whose network behaviour is of the prefab's type are spawned from it.
        /// </summary>
        public static void RegisterPrefab(GameObject prefab)
        {
            s_prefabs[prefab.GetComponent<NetworkBehaviour>().GetType().FullName] = prefab;
        }

        /// <summary>
        /// Destroys the local player's object of that slot and leaves the slot invalid; false when
        /// the slot holds no player.
        /// </summary>
        public static bool RemovePlayer(short playerControllerId)
        {
            if (playerControllerId < 0 || playerControllerId >= s_localPlayers.Count || !s_localPlayers[playerControllerId].IsValid)
            {
                return false;
            }
            GameObject player = s_localPlayers[playerControllerId].gameObject;
            if (player != null)
            {
                Object.Destroy(player);
            }
            s_localPlayers[playerControllerId] = new PlayerController();
            return true;
        }

        /// <summary>
        /// The client lost that connection: when it was the ready one, the client is no longer
        /// ready.
        /// </summary>
        public static void HandleClientDisconnect(NetworkConnection conn)
        {
            if (s_readyConnection == conn && conn != null)
            {
                conn.isReady = false;
                s_readyConnection = null;
            }
        }

        /// <summary>
        /// Destroys the objects the host spawned on this client.
        /// </summary>
        public static void DestroyAllClientObjects()
        {
            foreach (NetworkBehaviour behaviour in s_spawned.Values)
            {
                if (behaviour != null)
                {
                    Object.Destroy(behaviour.gameObject);
                }
            }
            s_spawned.Clear();
        }

        /// <summary>
        /// The client of the connection takes the host's spawns from it.
        /// </summary>
        internal static void RegisterSystemHandlers(NetworkConnection conn)
        {
            conn.RegisterHandler(MsgType.ObjectSpawn, OnObjectSpawn);
        }

        internal static void SetLocalPlayer(short playerControllerId, GameObject player)
        {
            while (s_localPlayers.Count <= playerControllerId)
            {
                s_localPlayers.Add(new PlayerController());
            }
            s_localPlayers[playerControllerId] = new PlayerController { playerControllerId = playerControllerId, gameObject = player };
        }

        internal static void Shutdown()
        {
            s_localPlayers.Clear();
            s_prefabs.Clear();
            s_spawned.Clear();
            s_readyConnection = null;
        }

        /// <summary>
        /// A spawn from the host: a new object is made from the registered prefab (an object spawned
        /// before is updated), takes the host's state, then is told that the payload has been applied.
        /// </summary>
        private static void OnObjectSpawn(NetworkMessage netMsg)
        {
            ObjectSpawnMessage message = netMsg.ReadMessage<ObjectSpawnMessage>();
            NetworkInstanceId netId = new NetworkInstanceId(message.netId);
            NetworkBehaviour behaviour;
            bool isNew = !s_spawned.TryGetValue(netId, out behaviour) || behaviour == null;
            if (isNew)
            {
                GameObject prefab;
                if (!s_prefabs.TryGetValue(message.assetId, out prefab))
                {
                    Debug.LogError("ClientScene: no prefab is registered for " + message.assetId);
                    return;
                }
                GameObject go = Object.Instantiate(prefab);
                go.SetActive(true);
                behaviour = go.GetComponent<NetworkBehaviour>();
                behaviour.netId = netId;
                behaviour.isClient = true;
                behaviour.connectionToServer = netMsg.conn;
                behaviour.isLocalPlayer = message.isOwner;
                behaviour.hasAuthority = message.isOwner;
                s_spawned[netId] = behaviour;
                if (message.isOwner)
                {
                    SetLocalPlayer(message.playerControllerId, go);
                }
            }
            behaviour.OnDeserialize(new NetworkReader(message.payload), true);
            if (isNew)
            {
                behaviour.OnStartClient();
            }
            behaviour.OnSpawnPayloadApplied();
        }
    }
}
