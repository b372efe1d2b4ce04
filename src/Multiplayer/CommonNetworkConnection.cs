using System.Collections.Generic;
using Multiplayer.ControlSignals;
using Player;
using UnityEngine.Networking;

namespace Multiplayer
{
    /// <summary>
    /// A connection to one remote user over a platform's transport. It keeps the statistics of each
    /// kind of traffic and the keep-alive times. On receive it undoes the transport transform (voice
    /// data is sent as it is), hands game packets to UNET's message handlers and keeps control
    /// signals until the group that owns the connection dispatches them.
    /// </summary>
    public abstract class CommonNetworkConnection : NetworkConnection
    {
        /// <summary>
        /// The traffic of one kind: bytes and packets each way, failed sends, and (on the first
        /// entry) when the connection was lost (-1 while connected).
        /// </summary>
        public struct ChannelStats
        {
            public long m_bytesSent;
            public long m_bytesReceived;
            public int m_packetsSent;
            public int m_packetsReceived;
            public int m_errors;
            public double m_disconnectedTimeStamp;
        }

        protected bool m_isLocal;
        protected bool m_isDisconnected;
        protected KeepAlive m_keepAlive = new KeepAlive();
        protected ChannelStats[] m_gameChannelStats = new ChannelStats[4];

        private readonly List<byte[]> m_receivedControlSignals = new List<byte[]>();

        public bool IsDisconnected { get { return m_isDisconnected; } }

        public void ResetChannelStats()
        {
            for (int i = 0; i < m_gameChannelStats.Length; i++)
            {
                m_gameChannelStats[i] = new ChannelStats();
                m_gameChannelStats[i].m_disconnectedTimeStamp = -1;
            }
        }

        public long GetBytesSent(CommonChannel channel)
        {
            return m_gameChannelStats[(int)channel].m_bytesSent;
        }

        public long GetBytesReceived(CommonChannel channel)
        {
            return m_gameChannelStats[(int)channel].m_bytesReceived;
        }

        public int GetErrors(CommonChannel channel)
        {
            return m_gameChannelStats[(int)channel].m_errors;
        }

        /// <summary>
        /// The platform id of the group member this connection leads to; null when the user is not
        /// one of the group's members.
        /// </summary>
        public PlatformID GetPlatformIDForConnection(IMultiplayerGroupInfo group)
        {
            GroupMember member = group != null ? group.GetGroupMember(UserConnectedToString()) : null;
            return member != null ? new PlatformID(member.PlatformId) : null;
        }

        /// <summary>
        /// A packet from the remote user on a platform channel. Nothing is taken once disconnected.
        /// </summary>
        public override void TransportRecieve(byte[] bytes, int numBytes, int channelId)
        {
            if (m_isDisconnected)
            {
                return;
            }
            CommonChannel channel = MapPlatformChannelToCommonChannel(channelId);
            m_gameChannelStats[(int)channel].m_bytesReceived += numBytes;
            m_gameChannelStats[(int)channel].m_packetsReceived++;
            if (channel == CommonChannel.VOIP)
            {
                return;
            }
            TransportTransform.TransformForReceive(bytes, numBytes);
            if (channel == CommonChannel.ControlSignals)
            {
                m_keepAlive.NotifyReceived(KeepAlive.KeepAliveChannelType.SignalReliable);
                byte[] signal = new byte[numBytes];
                System.Array.Copy(bytes, signal, numBytes);
                m_receivedControlSignals.Add(signal);
                return;
            }
            if (channel == CommonChannel.GameReliable)
            {
                m_keepAlive.NotifyReceived(KeepAlive.KeepAliveChannelType.GameReliable);
            }
            base.TransportRecieve(bytes, numBytes, channelId);
        }

        /// <summary>
        /// Reads the control signals received so far, in order, and lets each act for the group.
        /// </summary>
        public void DispatchControlSignals(IMultiplayerGroupInfo group)
        {
            byte[][] received = m_receivedControlSignals.ToArray();
            m_receivedControlSignals.Clear();
            for (int i = 0; i < received.Length; i++)
            {
                BaseControlSignal signal = BaseControlSignal.FromPacket(received[i]);
                if (signal != null)
                {
                    signal.OnReceived(this, group);
                }
            }
        }

        protected void NotifySend(int numBytes, CommonChannel channel)
        {
            m_gameChannelStats[(int)channel].m_bytesSent += numBytes;
            m_gameChannelStats[(int)channel].m_packetsSent++;
            if (channel == CommonChannel.GameReliable)
            {
                m_keepAlive.NotifySent(KeepAlive.KeepAliveChannelType.GameReliable);
            }
            else if (channel == CommonChannel.ControlSignals)
            {
                m_keepAlive.NotifySent(KeepAlive.KeepAliveChannelType.SignalReliable);
            }
        }

        protected void NotifyError(CommonChannel channel)
        {
            m_gameChannelStats[(int)channel].m_errors++;
        }

        /// <summary>
        /// The remote user's platform id as text.
        /// </summary>
        protected abstract string UserConnectedToString();

        protected abstract CommonChannel MapPlatformChannelToCommonChannel(int channel);

        /// <summary>
        /// The UNET buffer of that kind of traffic; null for traffic sent without one.
        /// </summary>
        public abstract ChannelBuffer GetChannelBuffer(CommonChannel channel);
    }
}
