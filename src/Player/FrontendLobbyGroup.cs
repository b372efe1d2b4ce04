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
        /// True when the player leads the front-end group.
        /// </summary>
        public bool IsLobbyLeader(PlatformID platformId)
        {
            return platformId != null && m_group != null && m_group.IsGroupLeader(platformId);
        }
    }
}
