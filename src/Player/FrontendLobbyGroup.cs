using Multiplayer;

namespace Player
{
    /// <summary>
    /// The players' front-end lobby: the platform group of the party this machine's lead belongs to
    /// (set by the platform's group owner).
    /// </summary>
    public class FrontendLobbyGroup
    {
        private IMultiplayerGroupInfo m_group;

        public void SetGroup(IMultiplayerGroupInfo group)
        {
            m_group = group;
        }

        /// <summary>
        /// The players in the group; none when the lead is in no group.
        /// </summary>
        public int MemberCount
        {
            get { return m_group != null ? m_group.GetGroupMembers().Count : 0; }
        }

        /// <summary>
        /// The group's platform lobby; 0 when there is none.
        /// </summary>
        public ulong LobbyID
        {
            get { return m_group != null ? m_group.GetLobbyID() : 0; }
        }

        /// <summary>
        /// The lead leaves the group, which is gone for this machine at once.
        /// </summary>
        public void LeaveGroup()
        {
            if (m_group != null)
            {
                m_group.LeaveAndDestroyGroupImmediately(null);
            }
        }

        public bool IsLobbyLeader(PlatformID platformId)
        {
            return platformId != null && m_group != null && m_group.IsGroupLeader(platformId);
        }
    }
}
