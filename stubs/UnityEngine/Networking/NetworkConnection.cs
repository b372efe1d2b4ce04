// Stand-in for the Unity engine: NetworkConnection, one end of a link that carries messages in this process.
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    public class NetworkConnection
    {
        private readonly Dictionary<short, NetworkMessageDelegate> m_handlers = new Dictionary<short, NetworkMessageDelegate>();
        private NetworkConnection m_peer;

        public bool isReady;

        public void RegisterHandler(short msgType, NetworkMessageDelegate handler)
        {
            m_handlers[msgType] = handler;
        }

        /// <summary>
        /// Serialises the message and hands it to the handler that the linked end registered for
        /// msgType. False when this end is not linked or the other end has no such handler.
        /// </summary>
        public bool Send(short msgType, MessageBase msg)
        {
            NetworkWriter writer = new NetworkWriter();
            msg.Serialize(writer);
            byte[] bytes = writer.ToArray();
            if (m_peer == null)
            {
                return false;
            }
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
