// Stand-in for the Steam client API: SteamNetworking, the local user's P2P packets, carried in this
// process to the other user's queue. Nothing happens unless SteamAPI.Init succeeded.
namespace Steamworks
{
    public static class SteamNetworking
    {
        /// <summary>
        /// Queues a copy of the first cubData bytes for the user; false when the size breaks the
        /// send type's limit (1200 bytes unreliable, 1 MB reliable).
        /// </summary>
        public static bool SendP2PPacket(CSteamID steamIDRemote, byte[] pubData, uint cubData, EP2PSend eP2PSendType, int nChannel = 0)
        {
            return SteamAPI.Initialised && SteamP2P.Send(SteamUser.GetSteamID(), steamIDRemote, pubData, cubData, eP2PSendType, nChannel);
        }

        /// <summary>
        /// True, with its size, when a packet from a user with a session waits on the channel.
        /// </summary>
        public static bool IsP2PPacketAvailable(out uint pcubMsgSize, int nChannel = 0)
        {
            SteamP2P.Packet packet = SteamAPI.Initialised ? SteamP2P.Peek(SteamUser.GetSteamID(), nChannel, true) : null;
            pcubMsgSize = packet != null ? (uint)packet.Data.Length : 0;
            return packet != null;
        }

        /// <summary>
        /// Takes the oldest readable packet on the channel into the buffer; false when none waits
        /// or it does not fit.
        /// </summary>
        public static bool ReadP2PPacket(byte[] pubDest, uint cubDest, out uint pcubMsgSize, out CSteamID psteamIDRemote, int nChannel = 0)
        {
            SteamP2P.Packet packet = SteamAPI.Initialised ? SteamP2P.Peek(SteamUser.GetSteamID(), nChannel, true) : null;
            pcubMsgSize = 0;
            psteamIDRemote = CSteamID.Nil;
            if (packet == null || pubDest == null || packet.Data.Length > cubDest || packet.Data.Length > pubDest.Length)
            {
                return false;
            }
            System.Array.Copy(packet.Data, pubDest, packet.Data.Length);
            pcubMsgSize = (uint)packet.Data.Length;
            psteamIDRemote = packet.Sender;
            SteamP2P.Remove(packet);
            return true;
        }

        /// <summary>
        /// Takes the user's packets from now on (their waiting ones too).
        /// </summary>
        public static bool AcceptP2PSessionWithUser(CSteamID steamIDRemote)
        {
            return SteamAPI.Initialised && SteamP2P.Accept(SteamUser.GetSteamID(), steamIDRemote);
        }
    }
}
