// Stand-in for the Steam client API: LobbyEnter_t, sent to the user who entered (or failed to enter) a lobby.
namespace Steamworks
{
    public struct LobbyEnter_t
    {
        public ulong m_ulSteamIDLobby;
        public uint m_EChatRoomEnterResponse;
    }
}
