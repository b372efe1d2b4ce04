// Stand-in for the Unity engine: NetworkConnection, one end of a link that carries messages. Two ends
// linked by the host side carry messages in this process; an end initialised with a host topology
// gathers its messages in channel buffers (size, id, then the message) that FlushChannels hands to
// TransportSend, and TransportRecieve hands received bytes back to the registered handlers.
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    public class NetworkConnection : IDisposable
    {
        private readonly Dictionary<short, NetworkMessageDelegate> m_handlers = new Dictionary<short, NetworkMessageDelegate>();
        private NetworkConnection m_peer;

        /// <summary>
        /// One buffer per channel of the host topology; null until Initialize.
        /// </summary>
        protected ChannelBuffer[] m_Channels;

        public bool isReady;
        public string address;
        public int hostId = -1;
        public int connectionId = -1;

        public virtual void Initialize(string networkAddress, int networkHostId, int networkConnectionId, HostTopology hostTopology)
        {
            address = networkAddress;
            hostId = networkHostId;
            connectionId = networkConnectionId;
            ConnectionConfig config = hostTopology.DefaultConfig;
            m_Channels = new ChannelBuffer[config.ChannelCount];
            for (int i = 0; i < m_Channels.Length; i++)
            {
                m_Channels[i] = new ChannelBuffer(this, config.PacketSize, (byte)i);
            }
        }

        public void RegisterHandler(short msgType, NetworkMessageDelegate handler)
        {
            m_handlers[msgType] = handler;
        }

        /// <summary>
        /// Sends on channel 0 (the default reliable channel). A linked end hands the message at once
        /// to the handler that the other end registered for msgType (false when there is none).
        /// </summary>
        public bool Send(short msgType, MessageBase msg)
        {
            if (m_peer == null)
            {
                return SendByChannel(msgType, msg, 0);
            }
            NetworkWriter writer = new NetworkWriter();
            msg.Serialize(writer);
            byte[] bytes = writer.ToArray();
            NetworkMessageDelegate handler;
            if (!m_peer.m_handlers.TryGetValue(msgType, out handler) || handler == null)
            {
                return false;
            }
            NetworkMessage netMsg = new NetworkMessage();
            netMsg.msgType = msgType;
            netMsg.conn = m_peer;
            netMsg.reader = new NetworkReader(bytes);
            handler(netMsg);
            return true;
        }

        /// <summary>
        /// Gathers the message (payload size, id, payload) in the channel's buffer; false before
        /// Initialize or for an unknown channel.
        /// </summary>
        public bool SendByChannel(short msgType, MessageBase msg, int channelId)
        {
            if (m_Channels == null || channelId < 0 || channelId >= m_Channels.Length)
            {
                return false;
            }
            NetworkWriter payload = new NetworkWriter();
            msg.Serialize(payload);
            byte[] body = payload.ToArray();
            NetworkWriter writer = new NetworkWriter();
            writer.Write((ushort)body.Length);
            writer.Write(msgType);
            writer.Write(body, body.Length);
            byte[] bytes = writer.ToArray();
            return m_Channels[channelId].SendBytes(bytes, bytes.Length);
        }

        public void FlushChannels()
        {
            if (m_Channels == null)
            {
                return;
            }
            for (int i = 0; i < m_Channels.Length; i++)
            {
                m_Channels[i].SendInternalBuffer();
            }
        }

        /// <summary>
        /// Hands a packet to the transport. The stand-in's transport is the link: a linked end
        /// receives it; an unlinked one fails with error 2 (wrong connection).
        /// </summary>
        public virtual bool TransportSend(byte[] bytes, int numBytes, int channelId, out byte error)
        {
            if (m_peer == null)
            {
                error = 2;
                return false;
            }
            error = 0;
            byte[] copy = new byte[numBytes];
            Array.Copy(bytes, copy, numBytes);
            m_peer.TransportRecieve(copy, numBytes, channelId);
            return true;
        }

        /// <summary>
        /// Reads the messages of a received packet and hands each to the handler registered for its
        /// id; a message without a handler is logged and skipped.
        /// </summary>
        public virtual void TransportRecieve(byte[] bytes, int numBytes, int channelId)
        {
            byte[] packet = new byte[numBytes];
            Array.Copy(bytes, packet, numBytes);
            NetworkReader reader = new NetworkReader(packet);
            int position = 0;
            while (position + 4 <= numBytes)
            {
                ushort size = reader.ReadUInt16();
                short msgType = reader.ReadInt16();
                position += 4;
                if (position + size > numBytes)
                {
                    Debug.LogError("NetworkConnection: a message runs past the end of its packet.");
                    return;
                }
                byte[] body = reader.ReadBytes(size);
                position += size;
                NetworkMessageDelegate handler;
                if (!m_handlers.TryGetValue(msgType, out handler) || handler == null)
                {
                    Debug.LogError("NetworkConnection: unknown message id " + msgType + " on " + this);
                    continue;
                }
                NetworkMessage netMsg = new NetworkMessage();
                netMsg.msgType = msgType;
                netMsg.conn = this;
                netMsg.reader = new NetworkReader(body);
                handler(netMsg);
            }
        }

        /// <summary>
        /// Ends the connection: not ready, unlinked.
        /// </summary>
        public virtual void Disconnect()
        {
            address = string.Empty;
            isReady = false;
            if (m_peer != null)
            {
                m_peer.m_peer = null;
                m_peer = null;
            }
        }

        /// <summary>
        /// The stand-in spawns objects from the host side and keeps no list of the objects this
        /// connection observes, so there is no observer to remove.
        /// </summary>
        public void RemoveObservers()
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Drops what the channel buffers had not sent.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (m_Channels == null)
            {
                return;
            }
            for (int i = 0; i < m_Channels.Length; i++)
            {
                m_Channels[i].Dispose();
            }
        }

        public override string ToString()
        {
            return string.Format("hostId: {0} connectionId: {1} isReady: {2} channel count: {3}", hostId, connectionId, isReady, m_Channels != null ? m_Channels.Length : 0);
        }

        /// <summary>
        /// Host side: joins the two ends of one link. The stand-in carries messages between them in
        /// this process, as the network would between a client and a host.
        /// </summary>
        public static void Link(NetworkConnection a, NetworkConnection b)
        {
            a.m_peer = b;
            b.m_peer = a;
        }
    }
}
