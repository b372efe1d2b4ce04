// Stand-in for the Unity engine: NetworkMessageDelegate, a handler for one message type.
namespace UnityEngine.Networking
{
    public delegate void NetworkMessageDelegate(NetworkMessage netMsg);
}
