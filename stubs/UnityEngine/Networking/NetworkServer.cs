// Stand-in for the Unity engine: NetworkServer (the hosting flag and spawns carried in this process).
namespace UnityEngine.Networking
{
    public static class NetworkServer
    {
        /// <summary>
        /// Set by the host side when this process hosts a game.
        /// </summary>
        public static bool active { get; set; }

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
    }
}
