// Stand-in for the Unity engine: ClientScene (the client's ready connection and local player slots).
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    public static class ClientScene
    {
        private static readonly List<PlayerController> s_localPlayers = new List<PlayerController>();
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
        /// Marks the connection ready at once; it becomes the ready connection.
        /// </summary>
        public static bool Ready(NetworkConnection conn)
        {
            conn.isReady = true;
            s_readyConnection = conn;
            return true;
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

        internal static void Shutdown()
        {
            s_localPlayers.Clear();
            s_readyConnection = null;
        }
    }
}
