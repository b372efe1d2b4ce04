// Stand-in for the Unity engine: NetworkManager (the singleton and the network-active flag).
namespace UnityEngine.Networking
{
    public class NetworkManager : MonoBehaviour
    {
        /// <summary>
        /// The manager made last.
        /// </summary>
        public static NetworkManager singleton;

        /// <summary>
        /// Set by the host side or the tests when a game is being played over the network.
        /// </summary>
        public bool isNetworkActive;

        public NetworkManager()
        {
            singleton = this;
        }
    }
}
