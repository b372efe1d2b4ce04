// Stand-in for the Unity engine: NetworkClient, a client over one connection (which takes the host's
// spawns), updated by the frame loop after the scripts' Update (as UNET's own static update did).
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    public class NetworkClient
    {
        protected enum ConnectState
        {
            None,
            Connecting,
            Connected,
            Disconnected,
            Failed,
        }

        private static readonly List<NetworkClient> s_clients = new List<NetworkClient>();
        private static bool s_isActive;

        private readonly Dictionary<short, NetworkMessageDelegate> m_handlers = new Dictionary<short, NetworkMessageDelegate>();

        protected NetworkConnection m_Connection;
        protected ConnectState m_AsyncConnect = ConnectState.None;

        /// <summary>
        /// A client already connected over the connection (made by the game's own transport).
        /// </summary>
        public NetworkClient(NetworkConnection conn)
        {
            m_Connection = conn;
            ClientScene.RegisterSystemHandlers(conn);
            m_AsyncConnect = ConnectState.Connected;
            s_clients.Add(this);
            s_isActive = true;
        }

        public NetworkConnection connection { get { return m_Connection; } }

        /// <summary>
        /// True once a client was made, until ShutdownAll.
        /// </summary>
        public static bool active { get { return s_isActive; } }

        /// <summary>
        /// The client's own handlers (its errors).
        /// </summary>
        public void RegisterHandler(short msgType, NetworkMessageDelegate handler)
        {
            m_handlers[msgType] = handler;
        }

        /// <summary>
        /// Once a frame: sends what the connection gathered.
        /// </summary>
        public virtual void Update()
        {
            if (m_Connection != null && m_AsyncConnect == ConnectState.Connected)
            {
                m_Connection.FlushChannels();
            }
        }

        public virtual void Disconnect()
        {
            m_AsyncConnect = ConnectState.Disconnected;
            ClientScene.HandleClientDisconnect(m_Connection);
            if (m_Connection != null)
            {
                m_Connection.Disconnect();
                m_Connection.Dispose();
                m_Connection = null;
            }
        }

        protected void GenerateConnectError(int error)
        {
            GenerateError(error);
        }

        protected void GenerateDataError(int error)
        {
            GenerateError(error);
        }

        protected void GenerateDisconnectError(int error)
        {
            GenerateError(error);
        }

        /// <summary>
        /// Every client made is stopped; none is active.
        /// </summary>
        public static void ShutdownAll()
        {
            s_clients.Clear();
            s_isActive = false;
        }

        internal static void UpdateClients()
        {
            foreach (NetworkClient client in s_clients.ToArray())
            {
                client.Update();
            }
        }

        /// <summary>
        /// Hands the error code to the client's handler for MsgType.Error, when it has one.
        /// </summary>
        private void GenerateError(int error)
        {
            NetworkMessageDelegate handler;
            if (!m_handlers.TryGetValue(MsgType.Error, out handler) || handler == null)
            {
                return;
            }
            NetworkWriter writer = new NetworkWriter();
            writer.Write(error);
            NetworkMessage netMsg = new NetworkMessage();
            netMsg.msgType = MsgType.Error;
            netMsg.conn = m_Connection;
            netMsg.reader = new NetworkReader(writer.ToArray());
            handler(netMsg);
        }
    }
}
