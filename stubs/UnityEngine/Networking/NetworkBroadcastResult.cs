// Stand-in for the Unity engine: NetworkBroadcastResult, the last broadcast heard from one address.
namespace UnityEngine.Networking
{
    public struct NetworkBroadcastResult
    {
        public string serverAddress;
        public byte[] broadcastData;
    }
}
