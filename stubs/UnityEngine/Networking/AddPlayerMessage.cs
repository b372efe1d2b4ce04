// Stand-in for the Unity engine: AddPlayerMessage, a client's request for a player: its controller id
// and the extra message the client sent with it, as bytes.
namespace UnityEngine.Networking.NetworkSystem
{
    public class AddPlayerMessage : MessageBase
    {
        public short playerControllerId;
        public int msgSize;
        public byte[] msgData;

        public override void Serialize(NetworkWriter writer)
        {
            writer.Write(playerControllerId);
            writer.Write(msgSize);
            writer.Write(msgData, msgSize);
        }

        public override void Deserialize(NetworkReader reader)
        {
            playerControllerId = reader.ReadInt16();
            msgSize = reader.ReadInt32();
            msgData = reader.ReadBytes(msgSize);
        }
    }
}
