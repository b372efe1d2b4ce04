// Stand-in for the Unity engine: MsgType, UNET's own message ids (those the stand-in sends).
namespace UnityEngine.Networking
{
    public class MsgType
    {
        /// <summary>
        /// The host spawns an object on a client (the stand-in's ObjectSpawnMessage).
        /// </summary>
        public const short ObjectSpawn = 3;

        /// <summary>
        /// A client's transport error; the message holds the error code (an int).
        /// </summary>
        public const short Error = 34;

        /// <summary>
        /// A client is ready for the host's objects.
        /// </summary>
        public const short Ready = 35;

        /// <summary>
        /// A client asks the host to add a player for it (AddPlayerMessage).
        /// </summary>
        public const short AddPlayer = 37;
    }
}
