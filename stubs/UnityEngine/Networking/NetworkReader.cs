// Stand-in for the Unity engine: NetworkReader, which reads back what a NetworkWriter wrote.
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public class NetworkReader
    {
        private readonly BinaryReader m_reader;

        public NetworkReader(byte[] buffer)
        {
            m_reader = new BinaryReader(new MemoryStream(buffer, false), Encoding.UTF8);
        }

        /// <summary>
        /// Null when the writer was handed null.
        /// </summary>
        public string ReadString()
        {
            // Unity prefixes a string with a 16-bit byte count and never reads back null; this
            // stub reads a 32-bit count and returns null when that count is negative.
            int length = m_reader.ReadInt32();
            if (length < 0)
            {
                return null;
            }
            byte[] bytes = m_reader.ReadBytes(length);
            if (bytes.Length != length)
            {
                throw new EndOfStreamException("NetworkReader: the string runs past the end of the buffer.");
            }
            return Encoding.UTF8.GetString(bytes);
        }

        public int ReadInt32()
        {
            return m_reader.ReadInt32();
        }

        public short ReadInt16()
        {
            return m_reader.ReadInt16();
        }

        public uint ReadUInt32()
        {
            return m_reader.ReadUInt32();
        }

        public bool ReadBoolean()
        {
            return m_reader.ReadBoolean();
        }

        public byte ReadByte()
        {
            return m_reader.ReadByte();
        }

        public ushort ReadUInt16()
        {
            return m_reader.ReadUInt16();
        }

        public ulong ReadUInt64()
        {
            return m_reader.ReadUInt64();
        }

        public byte[] ReadBytes(int count)
        {
            byte[] bytes = m_reader.ReadBytes(count);
            if (bytes.Length != count)
            {
                throw new EndOfStreamException("NetworkReader: the bytes run past the end of the buffer.");
            }
            return bytes;
        }
    }
}
