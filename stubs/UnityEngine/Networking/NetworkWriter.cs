// Stand-in for the Unity engine: NetworkWriter, which turns values into little-endian bytes.
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public class NetworkWriter
    {
        private readonly MemoryStream m_stream = new MemoryStream();
        private readonly BinaryWriter m_writer;

        public NetworkWriter()
        {
            m_writer = new BinaryWriter(m_stream, Encoding.UTF8);
        }

        /// <summary>
        /// The byte count of the UTF-8 text (-1 for null), then the bytes.
        /// </summary>
        public void Write(string value)
        {
            if (value == null)
            {
                m_writer.Write(-1);
                return;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(value);
            m_writer.Write(bytes.Length);
            m_writer.Write(bytes);
        }

        public void Write(int value)
        {
            m_writer.Write(value);
        }

        public void Write(short value)
        {
            m_writer.Write(value);
        }

        public void Write(uint value)
        {
            m_writer.Write(value);
        }

        public void Write(bool value)
        {
            m_writer.Write(value);
        }

        public void Write(byte value)
        {
            m_writer.Write(value);
        }

        public void Write(ushort value)
        {
            m_writer.Write(value);
        }

        public void Write(ulong value)
        {
            m_writer.Write(value);
        }

        /// <summary>
        /// The first count bytes of the buffer, as they are.
        /// </summary>
        public void Write(byte[] buffer, int count)
        {
            m_writer.Write(buffer, 0, count);
        }

        /// <summary>
        /// A copy of everything written so far.
        /// </summary>
        public byte[] ToArray()
        {
            m_writer.Flush();
            return m_stream.ToArray();
        }
    }
}
