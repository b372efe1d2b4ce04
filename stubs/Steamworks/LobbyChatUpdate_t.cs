// Stand-in for the Steam client API: LobbyChatUpdate_t, sent to the members when one enters or leaves.
namespace Steamworks
{
    public struct LobbyChatUpdate_t
    {
        public ulong m_ulSteamIDLobby;
        public ulong m_ulSteamIDUserChanged;
        public uint m_rgfChatMemberStateChange;
    }
}
