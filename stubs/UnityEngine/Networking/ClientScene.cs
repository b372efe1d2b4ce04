// Stand-in for the Unity engine: ClientScene (the client's ready signal).
namespace UnityEngine.Networking
{
    public static class ClientScene
    {
        /// <summary>
        /// Marks the connection ready at once.
        /// </summary>
        public static bool Ready(NetworkConnection conn)
        {
            conn.isReady = true;
            return true;
        }
    }
}
