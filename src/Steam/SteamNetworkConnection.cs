/*
 * Wraps a Steam peer-to-peer link to one user as a network connection that the shared connection
 * base class and UNet code can drive. Each send picks a Steam send type by channel: the control
 * channel is reliable, VOIP is unreliable with no delay, and game channels use the host topology's
 * QoS type through QosTypeMap. Each send, whether it succeeds or fails, is counted against a
 * common channel chosen by MapPlatformChannelToCommonChannel. Disconnecting happens once:
 * ForceDisconnect tears down UNet state, marks the connection disconnected and tells the network
 * manager, after which every send fails.
 */
using Engine;
using Multiplayer;
using Steamworks;
using UnityEngine;
using UnityEngine.Networking;

namespace Steam
{
	public class SteamNetworkConnection : CommonNetworkConnection
	{
		/// <summary>
		/// These two channel numbers sit beside the manager's game channels and choose both the
		/// Steam send type and which stats bucket a packet counts toward.
		/// </summary>
		public static readonly int VOIPChannel = 98;		// Voip channel
		public static readonly int GroupControlChannel = 99;		// steam Control Signals (Handshake)
		
		private CSteamID m_userConnectedTo = Steamworks.CSteamID.Nil;
		
		/// <summary>
		/// Indexed by the integer value of the UNet QosType, so entry order must follow that enum
		/// as the trailing comments show.
		/// </summary>
		private Steamworks.EP2PSend[] QosTypeMap = new Steamworks.EP2PSend[] {
			Steamworks.EP2PSend.k_EP2PSendUnreliable,				// QosType.Unreliable
			Steamworks.EP2PSend.k_EP2PSendUnreliable,				// QosType.UnreliableFragmented
			Steamworks.EP2PSend.k_EP2PSendUnreliable,				// QosType.UnreliableSequenced
			Steamworks.EP2PSend.k_EP2PSendReliable,					// QosType.Reliable
			Steamworks.EP2PSend.k_EP2PSendReliable,					// QosType.ReliableFragmented
			Steamworks.EP2PSend.k_EP2PSendReliable,					// QosType.ReliableSequenced
			Steamworks.EP2PSend.k_EP2PSendReliable,					// QosType.StateUpdate
			Steamworks.EP2PSend.k_EP2PSendReliable,					// QosType.ReliableStateUpdate
			Steamworks.EP2PSend.k_EP2PSendReliable					// QosType.AllCostDelivery
		};

		public SteamNetworkConnection(Steamworks.CSteamID userConnectedTo)
		{
			m_userConnectedTo = userConnectedTo;
			
			CSteamID userID = Steamworks.SteamUser.GetSteamID ();
			// True when the peer is the local Steam user; Initialize then gives this connection id
			// -1.
			m_isLocal = userConnectedTo == userID;

			ResetChannelStats ();
		}

		public CSteamID UserConnectedTo { get { return m_userConnectedTo;  } }

		protected override string UserConnectedToString()
		{
			return m_userConnectedTo.ToString ();
		}

		protected override CommonChannel MapPlatformChannelToCommonChannel (int channel)
		{
			if (channel == MMNetworkManager.Reliable)
			{
				return CommonChannel.GameReliable;
			}
			if (channel == MMNetworkManager.Unreliable)
			{
				return CommonChannel.GameUnreliable;
			}
			if (channel == VOIPChannel)
			{
				return CommonChannel.VOIP;
			}
			if (channel == GroupControlChannel)
			{
				return CommonChannel.ControlSignals;
			}
			// Any other channel is counted as GameReliable, so a stray channel number still
			// updates the reliable stats.
			return CommonChannel.GameReliable;
		}

		public override string ToString()
		{
			return "" + m_userConnectedTo.ToString() + "<" +
					m_keepAlive.OutputChannel(KeepAlive.KeepAliveChannelType.GameReliable, false, false) +
					"S:" + string.Format ("{0:0000}", GetBytesSent(CommonChannel.GameReliable)) + ",R:" + string.Format ("{0:0000}", GetBytesReceived(CommonChannel.GameReliable)) + ">" +
					"<UnRbl: S:" + string.Format ("{0:0000}", GetBytesSent(CommonChannel.GameUnreliable)) + ",R:" + string.Format ("{0:0000}", GetBytesReceived(CommonChannel.GameUnreliable)) + ">" +
					"<" +
					m_keepAlive.OutputChannel(KeepAlive.KeepAliveChannelType.SignalReliable, false, false) +
					"S:" + string.Format ("{0:0000}", GetBytesSent(CommonChannel.ControlSignals)) + ",R:" + string.Format ("{0:0000}", GetBytesReceived(CommonChannel.ControlSignals)) + ">" +
					(m_isDisconnected ? " Disc" : " Con");
		}
		
		
		// only called at the handshake stage
		public override void Initialize(string networkAddress, int networkHostId, int networkConnectionId, HostTopology hostTopology)
		{
			// The address is always empty because the Steam ID in m_userConnectedTo identifies the
			// peer, not a network address.
			if (m_isLocal)
			{
				base.Initialize(string.Empty,
				                -1,
				                -1,
				                hostTopology);
			}
			else
			{
				base.Initialize(string.Empty,
					        	-1,
					        	networkConnectionId,
					        	hostTopology);
			}
		}
		
		/// <summary>
		/// Only the two game channels have UNet buffers; control and VOIP traffic goes straight to
		/// TransportSend, so callers must accept null here.
		/// </summary>
		public override ChannelBuffer GetChannelBuffer (CommonChannel channel)
		{
			switch (channel) {
			case CommonChannel.GameReliable:
				return m_Channels [MMNetworkManager.Reliable];
			case CommonChannel.GameUnreliable:
				return m_Channels [MMNetworkManager.Unreliable];
			case CommonChannel.ControlSignals:
				return null;
			case CommonChannel.VOIP:
				return null;
			default:
				return null;
			}
		}
		
		public override bool TransportSend(byte[] bytes, int numBytes, int channelId, out byte error)
		{
			// Once disconnected, sends return error 1 at once and are not counted in any stats.
			if (m_isDisconnected)
			{
				error = 1;
				return false;
			}
			
			error = 0;
			Steamworks.EP2PSend steamSendType;
			
			if (channelId == GroupControlChannel)
			{
				steamSendType = Steamworks.EP2PSend.k_EP2PSendReliable;
			}
			else if (channelId == VOIPChannel)
			{
				steamSendType = Steamworks.EP2PSend.k_EP2PSendUnreliableNoDelay;
			}
			else
			{
				// Peer-to-Peer channels take the QOS type straight from their channel type
				QosType channelType = MMNetworkManager.HostTopology.DefaultConfig.GetChannel((byte)channelId);
				// A channel configured as QosType.Reliable picks the entry commented Reliable,
				// giving k_EP2PSendReliable.
				steamSendType = QosTypeMap[(int)channelType];
			}
			
			// VOIP data is sent as given; every other channel, including control, goes through
			// TransportTransform first.
			if (channelId != VOIPChannel)
			{
				TransportTransform.TransformForSend (bytes, numBytes);
			}
			
			// The game channel id doubles as the Steam P2P channel, so the receiver gets it back
			// alongside the data.
			if (!SteamNetworking.SendP2PPacket(m_userConnectedTo, bytes, (uint)numBytes, steamSendType, channelId))
			{
				NotifyError (MapPlatformChannelToCommonChannel (channelId));
				error = 1;
				return false;
			}
			
			NotifySend (numBytes, MapPlatformChannelToCommonChannel (channelId));
			
			return true;
		}
		
		public override void Disconnect()
		{
			ForceDisconnect ();
		}

		public void ForceDisconnect()
		{
			// This guard lets Disconnect and a kick both call this without running teardown or the
			// manager notification twice.
			if (m_isDisconnected)
				return;

			// UNet cleanup runs while the connection is still marked connected, before the manager
			// is told.
			CleanUpUNet ();

			m_isDisconnected = true;
			MMNetworkManager.HandleDisconnect(this);
			m_gameChannelStats [0].m_disconnectedTimeStamp = GameTime.Time;
			address = string.Empty;
			isReady = false;
			hostId = -1;
		}

		private void CleanUpUNet ()
		{
			//see if this connection is the current ready connection
			if (ClientScene.readyConnection == this){
				//remove any player objects associated with this ready connection

				{
					int localPlayersSize = ClientScene.localPlayers.Count;
					// Removes each valid local player by index, with the count read before any
					// removal.
					for (short i = 0; i < localPlayersSize; ++i) {
						// Is this safe? I'm torn between letting the system eject whatever order index it wants in its list, 
						// but also how do we know the initial indices will alwasy match ours?
						if (ClientScene.localPlayers [i].IsValid) {
							ClientScene.RemovePlayer (i);
						}
					}
				}
				
				// Pushes out whatever the ready connection still holds in its channel buffers
				// before observers are dropped.
				ClientScene.readyConnection.FlushChannels();
			} 
			
			RemoveObservers();
			Dispose(false);
		}
		
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}
		
		public void SendVOIPData(byte[] data, uint dataSize)
		{
			byte error;
			// The result is not used; a failed Steam send has already been reported through
			// NotifyError.
			if (!TransportSend(data, (int)dataSize, VOIPChannel, out error))
			{
			}
		}
	}
}
