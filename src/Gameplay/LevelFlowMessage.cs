/*
 * Carries a byte array between machines: Serialize writes its length as an int and then each byte,
 * and Deserialize reads them back in that same order into a new array.
 */
using UnityEngine.Networking;

namespace Gameplay
{
    /// <summary>
    /// A level flow message from the host to the clients: the bytes of the flow's writer.
    /// </summary>
    public class LevelFlowMessage : MessageBase
    {
        private byte[] m_data;

        public LevelFlowMessage()
        {
            // An empty array lets a message with no payload serialise as just a zero length, as
            // the overtime message does.
            m_data = new byte[0];
        }

        public LevelFlowMessage(byte[] data)
        {
            m_data = data;
        }

        public byte[] Data { get { return m_data; } }

        public override void Serialize(NetworkWriter writer)
        {
            writer.Write(m_data.Length);
            for (int i = 0; i < m_data.Length; ++i)
            {
                writer.Write(m_data[i]);
            }
        }

        public override void Deserialize(NetworkReader reader)
        {
            // The length read first sizes the array, so the loop reads exactly that many bytes.
            m_data = new byte[reader.ReadInt32()];
            for (int i = 0; i < m_data.Length; ++i)
            {
                m_data[i] = reader.ReadByte();
            }
        }
    }
}
