// Stand-in for the Unity engine: the host's message that spawns an object on a client. There are no
// prefab assets: the asset is named by the type of the object's network behaviour, whose prefab the
// client registered. It carries the object's net id, whether the receiving client owns it (its local
// player, with the player's controller id) and the behaviour's initial state.
namespace UnityEngine.Networking.NetworkSystem
{
    public class ObjectSpawnMessage : MessageBase
    {
        public uint netId;
        public string assetId;
        public bool isOwner;
        public short playerControllerId;
        public byte[] payload;

        public override void Serialize(NetworkWriter writer)
        {
            writer.Write(netId);
            writer.Write(assetId);
            writer.Write(isOwner);
            writer.Write(playerControllerId);
            writer.Write(payload.Length);
            writer.Write(payload, payload.Length);
        }

        public override void Deserialize(NetworkReader reader)
        {
            netId = reader.ReadUInt32();
            assetId = reader.ReadString();
            isOwner = reader.ReadBoolean();
            playerControllerId = reader.ReadInt16();
            payload = reader.ReadBytes(reader.ReadInt32());
        }
    }
}
