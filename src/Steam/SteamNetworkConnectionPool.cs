using UnityEngine;
using System.Collections.Generic;

namespace Steam
{
    public class SteamNetworkConnectionPool
    {
        private Dictionary<Steamworks.CSteamID, SteamNetworkConnection> sm_registeredConnections = new Dictionary<Steamworks.CSteamID, SteamNetworkConnection>();

        public SteamNetworkConnectionPool()
		{
		}

		public SteamNetworkConnection CreateConnection(Steamworks.CSteamID steamID)
		{
			SteamNetworkConnection newlyCreatedConnection = new SteamNetworkConnection(steamID);
			// Add throws if this ID already has a connection, so a second create for the same peer
			// must look up or remove first.
			sm_registeredConnections.Add(steamID, newlyCreatedConnection);
			return newlyCreatedConnection;
		}

		public SteamNetworkConnection GetConnection(Steamworks.CSteamID steamID)
		{
			if (sm_registeredConnections.ContainsKey(steamID))
			{
				return sm_registeredConnections[steamID];
			}
			else
			{
				return null;
			}
		}

		public void RemoveConnection(Steamworks.CSteamID steamID)
		{
			if (sm_registeredConnections.ContainsKey(steamID))
			{
				// Unknown IDs are ignored; a known one is disconnected while still registered,
				// then dropped.
				sm_registeredConnections[steamID].Disconnect();
				sm_registeredConnections.Remove(steamID);
			}
		}

		public void ClearConnections()
		{
			// Every connection is force-disconnected before the map is emptied.
			foreach (SteamNetworkConnection connection in sm_registeredConnections.Values)
			{
				connection.ForceDisconnect();
			}

			sm_registeredConnections.Clear();
		}

		public int GetNumConnections()
		{
			return sm_registeredConnections.Count;
		}

		public void ForAllConnections(SteamConnectionCallback callback)
		{
			// The callback must not create or remove connections, since changing the dictionary
			// mid-enumeration throws.
			foreach (SteamNetworkConnection steamConnectioninPool in sm_registeredConnections.Values)
			{
				callback(steamConnectioninPool);
			}
		}

        public delegate void SteamConnectionCallback(SteamNetworkConnection steamConnection);
    }
}
