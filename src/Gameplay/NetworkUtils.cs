using System.Collections.Generic;

namespace Gameplay
{
    /// <summary>
    /// The byte streams the level flow's network messages carry: a writer that values are written
    /// to, and a reader that reads them back in the same order.
    /// </summary>
    public class NetworkUtils
    {
        /// <summary>
        /// Values written as little-endian bytes.
        /// </summary>
        public class Writer
        {
            private readonly List<byte> m_bytes = new List<byte>();

            public void Clear()
            {
                m_bytes.Clear();
            }

            /// <summary>
            /// Appends what the other writer holds.
            /// </summary>
            public void Write(Writer other)
            {
                m_bytes.AddRange(other.m_bytes);
            }

            public void Write(int value)
            {
                m_bytes.AddRange(System.BitConverter.GetBytes(value));
            }

            public byte[] ToArray()
            {
                return m_bytes.ToArray();
            }
        }

        /// <summary>
        /// Reads the values of a writer's bytes, from the start.
        /// </summary>
        public class Reader
        {
            private byte[] m_bytes;
            private int m_position;

            public Reader()
            {
                m_bytes = new byte[0];
            }

            public Reader(byte[] bytes)
            {
                m_bytes = bytes;
            }

            /// <summary>
            /// Reads what the writer holds, from the start.
            /// </summary>
            public void ReplaceDataWithWriter(Writer writer)
            {
                m_bytes = writer.ToArray();
                m_position = 0;
            }

            public int ReadInt32()
            {
                int value = System.BitConverter.ToInt32(m_bytes, m_position);
                m_position += sizeof(int);
                return value;
            }
        }
    }
}
