// Stand-in for the Steam client API: LobbyDataUpdate_t, sent to the members when the lobby's data or
// owner changes (the member id equals the lobby id for lobby-wide data).
namespace Steamworks
{
    public struct LobbyDataUpdate_t
    {
        public ulong m_ulSteamIDLobby;
        public ulong m_ulSteamIDMember;
    }
}
