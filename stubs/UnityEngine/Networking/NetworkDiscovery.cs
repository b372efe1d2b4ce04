// Stand-in for the Unity engine: NetworkDiscovery, games found on the local network. A server sends
// its broadcast data every broadcastInterval ms as a real UDP datagram to 127.0.0.1 on the broadcast
// port (loopback stands for the LAN: the programs on this machine); a client listens on that port
// and hands each datagram with the same key, version and sub-version to OnReceivedBroadcast. The frame
// loop updates the running ones after the scripts' Update, as Unity updated the component.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace UnityEngine.Networking
{
    public class NetworkDiscovery : MonoBehaviour
    {
        private const int k_maxBroadcastMsgSize = 1024;
        private const int k_headerSize = 12;

        public int broadcastPort = 47777;
        public int broadcastKey = 2222;
        public int broadcastVersion = 1;
        public int broadcastSubVersion = 1;
        public int broadcastInterval = 1000;
        public string broadcastData = "HELLO";

        private static readonly List<NetworkDiscovery> s_running = new List<NetworkDiscovery>();

        private UdpClient m_socket;
        private byte[] m_message;
        private float m_nextSendTime;

        public bool isServer { get; set; }
        public bool isClient { get; set; }
        public bool running { get; set; }

        /// <summary>
        /// The last broadcast heard from each address, since Initialize.
        /// </summary>
        public Dictionary<string, NetworkBroadcastResult> broadcastsReceived { get; private set; }

        /// <summary>
        /// Makes the message to broadcast from broadcastData; false when the data is too long.
        /// </summary>
        public bool Initialize()
        {
            if (broadcastData == null || broadcastData.Length >= k_maxBroadcastMsgSize)
            {
                Debug.LogError("NetworkDiscovery Initialize - data too large. max is " + k_maxBroadcastMsgSize);
                return false;
            }
            byte[] data = Encoding.Unicode.GetBytes(broadcastData);
            m_message = new byte[k_headerSize + data.Length];
            Buffer.BlockCopy(BitConverter.GetBytes(broadcastKey), 0, m_message, 0, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(broadcastVersion), 0, m_message, 4, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(broadcastSubVersion), 0, m_message, 8, 4);
            Buffer.BlockCopy(data, 0, m_message, k_headerSize, data.Length);
            broadcastsReceived = new Dictionary<string, NetworkBroadcastResult>();
            return true;
        }

        /// <summary>
        /// Starts broadcasting: the first datagram goes at once.
        /// </summary>
        public bool StartAsServer()
        {
            if (running || m_message == null)
            {
                Debug.LogError("NetworkDiscovery StartAsServer: already running or not initialized");
                return false;
            }
            m_socket = new UdpClient(AddressFamily.InterNetwork);
            running = true;
            isServer = true;
            isClient = false;
            s_running.Add(this);
            SendBroadcast();
            return true;
        }

        /// <summary>
        /// Starts listening on the broadcast port; false when another program holds it.
        /// </summary>
        public bool StartAsClient()
        {
            if (running || m_message == null)
            {
                Debug.LogError("NetworkDiscovery StartAsClient: already running or not initialized");
                return false;
            }
            try
            {
                m_socket = new UdpClient(new IPEndPoint(IPAddress.Loopback, broadcastPort));
            }
            catch (SocketException e)
            {
                Debug.LogError("NetworkDiscovery StartAsClient: " + e.Message);
                return false;
            }
            running = true;
            isClient = true;
            isServer = false;
            s_running.Add(this);
            return true;
        }

        public void StopBroadcast()
        {
            if (!running)
            {
                Debug.LogWarning("NetworkDiscovery StopBroadcast not started");
            }
            CloseSocket();
            running = false;
            isServer = false;
            isClient = false;
        }

        public virtual void OnReceivedBroadcast(string fromAddress, string data)
        {
        }

        /// <summary>
        /// Updates every running discovery; a destroyed one closes its socket.
        /// </summary>
        internal static void UpdateAll()
        {
            foreach (NetworkDiscovery discovery in s_running.ToArray())
            {
                if (discovery == null)
                {
                    discovery.CloseSocket();
                }
                else
                {
                    discovery.UpdateBroadcast();
                }
            }
        }

        internal static void ShutdownAll()
        {
            foreach (NetworkDiscovery discovery in s_running.ToArray())
            {
                discovery.CloseSocket();
            }
        }

        private void UpdateBroadcast()
        {
            if (isServer && Time.realtimeSinceStartup >= m_nextSendTime)
            {
                SendBroadcast();
            }
            while (isClient && m_socket != null && m_socket.Available > 0)
            {
                IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                byte[] datagram = m_socket.Receive(ref from);
                if (datagram.Length < k_headerSize || BitConverter.ToInt32(datagram, 0) != broadcastKey ||
                    BitConverter.ToInt32(datagram, 4) != broadcastVersion || BitConverter.ToInt32(datagram, 8) != broadcastSubVersion)
                {
                    continue;
                }
                byte[] data = new byte[datagram.Length - k_headerSize];
                Buffer.BlockCopy(datagram, k_headerSize, data, 0, data.Length);
                string fromAddress = from.Address.ToString();
                NetworkBroadcastResult result = new NetworkBroadcastResult();
                result.serverAddress = fromAddress;
                result.broadcastData = data;
                broadcastsReceived[fromAddress] = result;
                OnReceivedBroadcast(fromAddress, Encoding.Unicode.GetString(data));
            }
        }

        private void SendBroadcast()
        {
            m_socket.Send(m_message, m_message.Length, new IPEndPoint(IPAddress.Loopback, broadcastPort));
            m_nextSendTime = Time.realtimeSinceStartup + broadcastInterval / 1000f;
        }

        private void CloseSocket()
        {
            s_running.Remove(this);
            if (m_socket != null)
            {
                m_socket.Close();
                m_socket = null;
            }
        }
    }
}
