// Stand-in for the Unity engine: ConnectionConfig, the channels of a connection and its packet size.
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    public class ConnectionConfig
    {
        private readonly List<QosType> m_channels = new List<QosType>();

        /// <summary>
        /// The largest packet a channel buffer sends at once.
        /// </summary>
        public ushort PacketSize = 1440;

        public int ChannelCount { get { return m_channels.Count; } }

        /// <summary>
        /// Adds a channel of that delivery; its id is returned.
        /// </summary>
        public byte AddChannel(QosType value)
        {
            m_channels.Add(value);
            return (byte)(m_channels.Count - 1);
        }

        public QosType GetChannel(byte idx)
        {
            return m_channels[idx];
        }
    }
}
