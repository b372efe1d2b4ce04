// Stand-in for the Unity engine: NetworkBehaviour, a script on a networked object.
namespace UnityEngine.Networking
{
    public class NetworkBehaviour : MonoBehaviour
    {
        /// <summary>Set by the host side as the network would.</summary>
        public NetworkInstanceId netId { get; set; }

        /// <summary>Set by the host side as the network would.</summary>
        public bool isLocalPlayer { get; set; }

        /// <summary>Set by the host side as the network would.</summary>
        public bool isClient { get; set; }

        /// <summary>Set by the host side as the network would.</summary>
        public bool isServer { get; set; }

        /// <summary>Set by the host side as the network would.</summary>
        public bool hasAuthority { get; set; }

        /// <summary>Set by the host side as the network would.</summary>
        public NetworkConnection connectionToServer { get; set; }

        /// <summary>Set by the host side as the network would.</summary>
        public NetworkConnection connectionToClient { get; set; }

        /// <summary>
        /// Writes the object's state; true when anything was written.
        /// </summary>
        public virtual bool OnSerialize(NetworkWriter writer, bool initialState)
        {
            return false;
        }

        public virtual void OnDeserialize(NetworkReader reader, bool initialState)
        {
        }

        public virtual void OnNetworkDestroy()
        {
        }

        public virtual void OnStartServer()
        {
        }

        public virtual void OnStartClient()
        {
        }

        /// <summary>
        /// Called on the receiving side once a spawned object's payload has been applied through
        /// OnDeserialize.
        /// </summary>
        public virtual void OnSpawnPayloadApplied()
        {
        }
    }
}
