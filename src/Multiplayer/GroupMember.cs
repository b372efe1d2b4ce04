namespace Multiplayer
{
    /// <summary>
    /// A member of a platform group: its platform id (as text) and the name it shows.
    /// </summary>
    public class GroupMember
    {
        private readonly string m_platformId;
        private readonly string m_name;

        public GroupMember(string platformId, string name)
        {
            m_platformId = platformId;
            m_name = name;
        }

        public string PlatformId { get { return m_platformId; } }

        public string Name { get { return m_name; } }
    }
}
