using System;
using UnityEngine.Networking;

namespace Multiplayer
{
    /// <summary>
    /// The game's LAN discovery (a module of the root): it advertises this machine's game or listens
    /// for the games of others, whichever role was set last, and reports each broadcast it hears.
    /// </summary>
    public class MMNetworkDiscovery : NetworkDiscovery
    {
        private static MMNetworkDiscovery s_instance = null;

        /// <summary>
        /// A broadcast was heard: the host's address and the game's description.
        /// </summary>
        public event Action<string, string> OnGameAdded;

        public static MMNetworkDiscovery Instance()
        {
            return s_instance;
        }

        /// <summary>
        /// Prepares the broadcast data and starts in the role set (isServer advertises, isClient
        /// listens), stopping a discovery that still runs first. False when it cannot start.
        /// </summary>
        public new bool Initialize()
        {
            bool server = isServer;
            bool client = isClient;
            if (running)
            {
                StopBroadcast();
            }
            isServer = server;
            isClient = client;
            if (!base.Initialize())
            {
                return false;
            }
            if (server)
            {
                return StartAsServer();
            }
            if (client)
            {
                return StartAsClient();
            }
            return true;
        }

        public override void OnReceivedBroadcast(string fromAddress, string data)
        {
            if (OnGameAdded != null)
            {
                OnGameAdded(fromAddress, data);
            }
        }

        void Awake()
        {
            s_instance = this;
        }

        void OnDestroy()
        {
            if (running)
            {
                StopBroadcast();
            }
            if (s_instance == this)
            {
                s_instance = null;
            }
        }
    }
}
