using UnityEngine.Networking;

namespace Multiplayer
{
    /// <summary>
    /// The game's network manager: the root's manager of network games.
    /// </summary>
    public class MMNetworkManager : NetworkManager
    {
        /// <summary>
        /// True when this machine hosts the network game (its server runs here).
        /// </summary>
        public static bool IsHost
        {
            get { return NetworkServer.active; }
        }
    }
}
