using Multiplayer;
using Steamworks;
using UnityEngine.Networking;

namespace Steam
{
    /// <summary>
    /// A member of a Steam lobby group: the Steam id and the persona name; its connection is the one
    /// the group keeps for it. (Its index in Steam's member list is the group's own order.)
    /// </summary>
    public class SteamGroupMember : GroupMember
    {
        private readonly CSteamID m_steamID;
        private readonly SteamGroupInstance m_owner;

        public SteamGroupMember(CSteamID steamID, string personaName, int memberIndex, SteamGroupInstance owner)
            : base(steamID.ToString(), personaName)
        {
            m_steamID = steamID;
            m_owner = owner;
        }

        public NetworkConnection NetworkConnection()
        {
            return m_owner.GetConnection(m_steamID.m_SteamID);
        }
    }
}
