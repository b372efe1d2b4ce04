using Player;
using UnityEngine.Networking;

namespace Multiplayer
{
    /// <summary>
    /// The game's network manager: the root's manager of network games.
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

        static MMNetworkManager()
        {
            ConnectionConfig config = new ConnectionConfig();
            Reliable = config.AddChannel(QosType.ReliableSequenced);
            Unreliable = config.AddChannel(QosType.Unreliable);
            HostTopology = new HostTopology(config, c_maxConnections);
        }

        /// <summary>
        /// A connection was lost: the players who came over it leave the game lobby.
        /// </summary>
        public static void HandleDisconnect(NetworkConnection connection)
        {
            PersonaManager personaManager = PersonaManager.Instance();
            if (personaManager != null)
            {
                personaManager.GameLobby.RemoveMembersOfConnection(connection);
            }
        }

        /// <summary>
        /// True when this machine hosts the network game (its server runs here).
        /// </summary>
        public static bool IsHost
        {
            get { return NetworkServer.active; }
        }
    }
}
