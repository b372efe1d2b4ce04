// Stand-in for the Unity engine: ChannelBuffer, the messages of one channel gathered into a packet
// until the connection flushes it through TransportSend.
using System;

namespace UnityEngine.Networking
{
    public class ChannelBuffer : IDisposable
    {
        private readonly NetworkConnection m_connection;
        private readonly byte m_channelId;
        private byte[] m_packet;
        private int m_position;

        public ChannelBuffer(NetworkConnection conn, int bufferSize, byte cid)
        {
            m_connection = conn;
            m_packet = new byte[bufferSize];
            m_channelId = cid;
        }

        /// <summary>
        /// Adds one message's bytes to the packet; a full packet is sent first. False when the
        /// message is larger than a packet or the buffer is disposed.
        /// </summary>
        public bool SendBytes(byte[] bytes, int bytesToSend)
        {
            if (m_packet == null || bytesToSend > m_packet.Length)
            {
                return false;
            }
            if (m_position + bytesToSend > m_packet.Length && !SendInternalBuffer())
            {
                return false;
            }
            Array.Copy(bytes, 0, m_packet, m_position, bytesToSend);
            m_position += bytesToSend;
            return true;
        }

        /// <summary>
        /// Sends the gathered bytes as one packet through the connection's TransportSend.
        /// </summary>
        public bool SendInternalBuffer()
        {
            if (m_packet == null || m_position == 0)
            {
                return true;
            }
            byte error;
            int size = m_position;
            m_position = 0;
            return m_connection.TransportSend(m_packet, size, m_channelId, out error);
        }

        /// <summary>
        /// Drops what was not sent; nothing more is gathered.
        /// </summary>
        public void Dispose()
        {
            m_packet = null;
            m_position = 0;
        }
    }
}
