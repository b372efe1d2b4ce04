// Stand-in for the Steam client API: P2PSessionRequest_t, sent when a user who has no session yet
// sends this user a packet.
namespace Steamworks
{
    public struct P2PSessionRequest_t
    {
        public CSteamID m_steamIDRemote;
    }
}
