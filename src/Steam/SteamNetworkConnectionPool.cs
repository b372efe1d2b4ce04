/*
 * Keeps one SteamNetworkConnection per Steam ID in a dictionary and lets callers create, look up,
 * count, remove and visit them. Removing one entry calls Disconnect on it before dropping it.
 * Clearing calls ForceDisconnect on every entry and then empties the map.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Steam
{
    public class SteamNetworkConnectionPool
    {
        private Dictionary<Steamworks.CSteamID, SteamNetworkConnection> m_registeredConnections = new Dictionary<Steamworks.CSteamID, SteamNetworkConnection>();

        public SteamNetworkConnectionPool()
		{
		}

		public SteamNetworkConnection CreateConnection(Steamworks.CSteamID steamID)
		{
			SteamNetworkConnection newlyCreatedConnection = new SteamNetworkConnection(steamID);
			// Dictionary.Add throws ArgumentException if this Steam ID is already registered, so
			// call GetConnection first when a connection may already exist.
			m_registeredConnections.Add(steamID, newlyCreatedConnection);
			return newlyCreatedConnection;
		}

		public SteamNetworkConnection GetConnection(Steamworks.CSteamID steamID)
		{
			if (m_registeredConnections.ContainsKey(steamID))
			{
				return m_registeredConnections[steamID];
			}
			else
			{
				// An unknown ID returns null rather than throwing.
				return null;
			}
		}

		public void RemoveConnection(Steamworks.CSteamID steamID)
		{
			// Removing an ID that was never registered does nothing.
			if (m_registeredConnections.ContainsKey(steamID))
			{
				m_registeredConnections[steamID].Disconnect();
				m_registeredConnections.Remove(steamID);
			}
		}

		public void ClearConnections()
		{
			foreach (SteamNetworkConnection connection in m_registeredConnections.Values)
			{
				connection.ForceDisconnect();
			}

			// The map is emptied only after the loop, because changing a Dictionary while
			// enumerating it throws InvalidOperationException.
			m_registeredConnections.Clear();
		}

		public int GetNumConnections()
		{
			return m_registeredConnections.Count;
		}

		public void ForAllConnections(SteamConnectionCallback callback)
		{
			foreach (SteamNetworkConnection steamConnectioninPool in m_registeredConnections.Values)
			{
				// The callback must not create or remove connections in this pool, since that
				// changes the dictionary mid-enumeration and throws.
				callback(steamConnectioninPool);
			}
		}

        public delegate void SteamConnectionCallback(SteamNetworkConnection steamConnection);
    }
}
