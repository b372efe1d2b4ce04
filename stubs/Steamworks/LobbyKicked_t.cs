// Stand-in for the Steam client API: LobbyKicked_t. Steam never sends it (kicking is left to the
// game), and neither does the stand-in.
namespace Steamworks
{
    public struct LobbyKicked_t
    {
        public ulong m_ulSteamIDLobby;
    }
}
