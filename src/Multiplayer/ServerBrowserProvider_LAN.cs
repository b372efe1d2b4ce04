/*
 * Lists LAN games and advertises a local one through the shared MMNetworkDiscovery instance,
 * switching that instance between server and client mode on one discovery port. While a search
 * runs, each received broadcast either refreshes or adds an entry keyed by host. Update drops any
 * entry not refreshed within the last 10 seconds. UpdateBroadcastData restarts a running
 * advertisement so that new data goes out.
 */
using System;
using System.Collections.Generic;
using Engine.UiCommon;

namespace Multiplayer
{
    public class ServerBrowserProvider_LAN : IServerBrowserProvider
    {
        private int m_discoveryPort;
        /// <summary>
        /// Entries are created as AvailableGameLAN in OnGameAdded, and the cast in Update relies on
        /// that.
        /// </summary>
        List<IAvailableGame> m_runningGames = new List<IAvailableGame>();

        public ServerBrowserProvider_LAN(int discoveryPort)
        {
            m_discoveryPort = discoveryPort;
        }

        /// <summary>
        /// Returns the live list itself, so callers see later additions and removals made by
        /// OnGameAdded and Update.
        /// </summary>
        public List<IAvailableGame> GetAvailableGames()
        {
            return m_runningGames;
        }
        /// <summary>
        /// The host and game type arguments are not used; the description becomes the broadcast
        /// data and is stored before Initialize, so the first broadcast carries it.
        /// </summary>
        public bool StartAdvertisingGame(string hostUnused, string description, string gameType)
        {
            MMNetworkDiscovery.Instance().isServer = true;
            MMNetworkDiscovery.Instance().isClient = false;
            MMNetworkDiscovery.Instance().broadcastPort = m_discoveryPort;

            UpdateBroadcastData(description);
            return MMNetworkDiscovery.Instance().Initialize();
        }

        public void StopAdvertisingGame()
        {
            if (MMNetworkDiscovery.Instance().running)
            {
                MMNetworkDiscovery.Instance().StopBroadcast();
            }
        }

        public bool StartGameSearch(string gameType)
        {
            MMNetworkDiscovery.Instance().isClient = true;
            MMNetworkDiscovery.Instance().isServer = false;
            MMNetworkDiscovery.Instance().broadcastPort = m_discoveryPort;
            // The handler is added on every call; StopGameSearch removes it, also when discovery
            // did not start.
            MMNetworkDiscovery.Instance().OnGameAdded += OnGameAdded;

            if (!MMNetworkDiscovery.Instance().Initialize())
            {
                return false;
            }

            if (!MMNetworkDiscovery.Instance().running)
            {
                return false;
            }

            return true;
        }

        public void StopGameSearch()
        {
            MMNetworkDiscovery.Instance().OnGameAdded -= OnGameAdded;
            if (MMNetworkDiscovery.Instance().running)
            {
                MMNetworkDiscovery.Instance().StopBroadcast();
            }
        }

        public bool IsRunning()
        {
            return MMNetworkDiscovery.Instance().running;
        }

        /// <summary>
        /// The broadcast message is made when discovery starts, so a running advertisement starts
        /// again with the new data.
        /// </summary>
        public void UpdateBroadcastData(string info)
        {
            MMNetworkDiscovery.Instance().broadcastData = info;
            // When discovery is not running, or is running as a client, the data is only stored
            // and goes out at the next start.
            if (MMNetworkDiscovery.Instance().running && MMNetworkDiscovery.Instance().isServer)
            {
                MMNetworkDiscovery.Instance().Initialize();
            }
        }

        public void Update(float deltaTime)
        {
            int numGames = m_runningGames.Count;
            // The index advances only when no entry is removed, because removing shifts later
            // entries down. With entries A (stale) and B (fresh), A is removed at index 0, and B
            // moves to index 0 and is checked next.
            for (int idx = 0; idx < numGames; )
            {
                if ((TimeFormatter.ForceGetUTCTime() - (m_runningGames[idx] as AvailableGameLAN).m_lastReceivedBroadcast).TotalSeconds > 10)     // been more than 10 seconds since a broadcast
                {
                    m_runningGames.RemoveAt(idx);
                    numGames--;
                }
                else
                {
                    idx++;
                }
            }
        }



        /// <summary>
        /// Host strings are compared by value. A repeat broadcast from the same host updates its
        /// description and timestamp, so one host never appears twice.
        /// </summary>
        void OnGameAdded(string host, string description)
        {
            bool found = false;
            int numGames = m_runningGames.Count;
            for (int idx = 0; idx < numGames; idx++)
            {
                if (m_runningGames[idx].Host == host)
                {
                    AvailableGameLAN game = m_runningGames[idx] as AvailableGameLAN;
                    game.m_description = description;
                    game.m_lastReceivedBroadcast = TimeFormatter.ForceGetUTCTime();
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                m_runningGames.Add(
                    new AvailableGameLAN
                    {
                        m_host = host,
                        m_description = description,
                        m_lastReceivedBroadcast = TimeFormatter.ForceGetUTCTime()
                    });
            }
        }

        /// <summary>
        /// m_lastReceivedBroadcast holds a UTC time, which Update compares against the current UTC
        /// time.
        /// </summary>
        class AvailableGameLAN : IAvailableGame
        {
            public string m_host;
            public string m_description;
            public DateTime m_lastReceivedBroadcast;

            public string Host { get { return m_host; } }
            public string Description { get { return m_description; } }

            override public string ToString()
            {
                return m_host + " " + m_description;
            }
        }
    }
    
}
