/*
 * Drives a UNET client over a SteamNetworkConnection: Update flushes its channels while connected,
 * Disconnect tears it down, and public hooks forward externally reported error bytes to the base
 * client's error handlers.
 */
using UnityEngine.Networking;

namespace Steam
{
	public class SteamNetworkClient : NetworkClient
	{
		public SteamNetworkClient(NetworkConnection connection)
			: base(connection)
		{
		}

		public override void Update()
		{
			if (!active) {
				return;
			}

			SteamNetworkConnection connection = m_Connection as SteamNetworkConnection;
			if (connection != null && m_AsyncConnect == ConnectState.Connected) {
				connection.FlushChannels();
			}
		}

		public override void Disconnect() {
			SteamNetworkConnection connection = m_Connection as SteamNetworkConnection;

			// A null or non-Steam connection leaves all client state unchanged.
			if (connection == null) {
				return;
			}

			// State is cleared before ClientScene is notified, and the connection is disposed even
			// if it was already disconnected.
			m_Connection = null;
			m_AsyncConnect = ConnectState.Disconnected;
			ClientScene.HandleClientDisconnect(connection);

			if (!connection.IsDisconnected) {
				connection.Disconnect();
			}

			connection.Dispose();
		}

		private void HandleExternalReceivedData(NetworkConnection connection) {
			if (connection != m_Connection) {
				return;
			}
		}

		public void HandleExternalConnectError(byte error) {
			GenerateConnectError (error);
		}

		public void HandleExternalDataError(byte error) {
			GenerateDataError (error);
		}

		public void HandleExternalDisconnect(byte error) {
			GenerateDisconnectError (error);
		}
	}
}
