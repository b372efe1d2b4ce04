// Stand-in for the Unity engine: MsgType, UNET's own message ids (those the stand-in sends).
namespace UnityEngine.Networking
{
    public class MsgType
    {
        /// <summary>
        /// A client's transport error; the message holds the error code (an int).
        /// </summary>
        public const short Error = 34;
    }
}
