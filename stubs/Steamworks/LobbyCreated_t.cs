// Stand-in for the Steam client API: LobbyCreated_t, the result of CreateLobby.
namespace Steamworks
{
    public struct LobbyCreated_t
    {
        public EResult m_eResult;
        public ulong m_ulSteamIDLobby;
    }
}
