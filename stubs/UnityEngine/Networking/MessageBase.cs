// Stand-in for the Unity engine: MessageBase, a message that writes and reads its own fields.
namespace UnityEngine.Networking
{
    public abstract class MessageBase
    {
        public abstract void Serialize(NetworkWriter writer);

        public abstract void Deserialize(NetworkReader reader);
    }
}
