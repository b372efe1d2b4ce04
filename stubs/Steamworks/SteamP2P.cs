// Stand-in for the Steam client API: the P2P packets in flight between users, queued for their
// receiver. The local user gets a packet only once it has a session with the sender (accepted, or
// opened by sending to that user); the first packet of a user without one posts a
// P2PSessionRequest_t. The other users, driven by the host side, take every packet sent to them.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    internal static class SteamP2P
    {
        internal sealed class Packet
        {
            public CSteamID Sender;
            public CSteamID Receiver;
            public int Channel;
            public EP2PSend SendType;
            public byte[] Data;
        }

        /// <summary>
        /// Steam's limits: an unreliable packet fits one datagram, a reliable one up to 1 MB.
        /// </summary>
        public const int k_maxUnreliableSize = 1200;
        public const int k_maxReliableSize = 1024 * 1024;

        private static readonly List<Packet> s_packets = new List<Packet>();
        private static readonly HashSet<KeyValuePair<ulong, ulong>> s_sessions = new HashSet<KeyValuePair<ulong, ulong>>();
        private static readonly HashSet<KeyValuePair<ulong, ulong>> s_requests = new HashSet<KeyValuePair<ulong, ulong>>();

        /// <summary>
        /// Queues a copy of the first size bytes for the receiver; false when the receiver is nil or
        /// the size breaks the send type's limit.
        /// </summary>
        public static bool Send(CSteamID sender, CSteamID receiver, byte[] data, uint size, EP2PSend sendType, int channel)
        {
            bool unreliable = sendType == EP2PSend.k_EP2PSendUnreliable || sendType == EP2PSend.k_EP2PSendUnreliableNoDelay;
            if (receiver == CSteamID.Nil || data == null || size > data.Length || size > (unreliable ? k_maxUnreliableSize : k_maxReliableSize))
            {
                return false;
            }
            Packet packet = new Packet();
            packet.Sender = sender;
            packet.Receiver = receiver;
            packet.Channel = channel;
            packet.SendType = sendType;
            packet.Data = new byte[size];
            Array.Copy(data, packet.Data, size);
            s_packets.Add(packet);
            s_sessions.Add(Key(sender, receiver));
            if (!s_sessions.Contains(Key(receiver, sender)) && s_requests.Add(Key(receiver, sender)))
            {
                P2PSessionRequest_t request = new P2PSessionRequest_t();
                request.m_steamIDRemote = sender;
                SteamLobbies.Notify(receiver, request);
            }
            return true;
        }

        /// <summary>
        /// The receiver's oldest packet on that channel that it may read, or null.
        /// </summary>
        public static Packet Peek(CSteamID receiver, int channel, bool needsSession)
        {
            foreach (Packet packet in s_packets)
            {
                if (packet.Receiver == receiver && packet.Channel == channel && (!needsSession || s_sessions.Contains(Key(receiver, packet.Sender))))
                {
                    return packet;
                }
            }
            return null;
        }

        public static void Remove(Packet packet)
        {
            s_packets.Remove(packet);
        }

        public static bool Accept(CSteamID receiver, CSteamID sender)
        {
            if (receiver == CSteamID.Nil || sender == CSteamID.Nil)
            {
                return false;
            }
            s_sessions.Add(Key(receiver, sender));
            s_requests.Remove(Key(receiver, sender));
            return true;
        }

        public static void Reset()
        {
            s_packets.Clear();
            s_sessions.Clear();
            s_requests.Clear();
        }

        private static KeyValuePair<ulong, ulong> Key(CSteamID owner, CSteamID other)
        {
            return new KeyValuePair<ulong, ulong>(owner.m_SteamID, other.m_SteamID);
        }
    }
}
