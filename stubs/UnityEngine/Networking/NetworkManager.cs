// Stand-in for the Unity engine: NetworkManager, the singleton that starts and stops a network game: a
// host (the server with its own client, linked in this process) or a client over a connection that a
// transport made; the server adds a player from the player prefab for each client that asks.
using UnityEngine.Networking.NetworkSystem;

namespace UnityEngine.Networking
{
    public class NetworkManager : MonoBehaviour
    {
        /// <summary>
        /// The manager made last.
        /// </summary>
        public static NetworkManager singleton;

        /// <summary>
        /// Set while a game is played over the network (by the host side or the tests too).
        /// </summary>
        public bool isNetworkActive;

        public GameObject playerPrefab;

        /// <summary>
        /// This machine's client; null when none runs.
        /// </summary>
        public NetworkClient client;

        public NetworkManager()
        {
            singleton = this;
        }

        /// <summary>
        /// Starts the server with this machine's own client, which is given back (connected, not
        /// ready yet).
        /// </summary>
        public NetworkClient StartHost()
        {
            NetworkConnection serverEnd = new NetworkConnection();
            NetworkConnection clientEnd = new NetworkConnection();
            NetworkConnection.Link(serverEnd, clientEnd);
            NetworkServer.StartLocal(serverEnd, clientEnd);
            NetworkServer.RegisterHandler(MsgType.Ready, message => OnServerReady(message.conn));
            NetworkServer.RegisterHandler(MsgType.AddPlayer, message =>
            {
                AddPlayerMessage request = message.ReadMessage<AddPlayerMessage>();
                OnServerAddPlayer(message.conn, request.playerControllerId, new NetworkReader(request.msgData));
            });
            client = new NetworkClient(clientEnd);
            isNetworkActive = true;
            return client;
        }

        /// <summary>
        /// Plays as the client of a connection made by a transport; the player prefab is registered
        /// for the host's spawns.
        /// </summary>
        public NetworkClient UseExternalClient(NetworkClient externalClient)
        {
            client = externalClient;
            if (playerPrefab != null)
            {
                ClientScene.RegisterPrefab(playerPrefab);
            }
            isNetworkActive = true;
            return client;
        }

        public void StopHost()
        {
            NetworkServer.Shutdown();
            StopClient();
        }

        /// <summary>
        /// The client disconnects and the objects spawned on it are destroyed.
        /// </summary>
        public void StopClient()
        {
            if (client != null)
            {
                client.Disconnect();
            }
            NetworkClient.ShutdownAll();
            ClientScene.DestroyAllClientObjects();
            client = null;
            isNetworkActive = false;
        }

        /// <summary>
        /// A client asks for a player: one is made from the player prefab and added for its
        /// connection.
        /// </summary>
        public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId, NetworkReader extraMessageReader)
        {
            GameObject player = Object.Instantiate(playerPrefab);
            player.SetActive(true);
            NetworkServer.AddPlayerForConnection(conn, player, playerControllerId);
        }

        public virtual void OnServerReady(NetworkConnection conn)
        {
            NetworkServer.SetClientReady(conn);
        }
    }
}
