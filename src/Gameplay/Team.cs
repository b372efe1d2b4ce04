namespace Gameplay
{
    /// <summary>
    /// The team an entrant plays in.
    /// </summary>
    public class Team
    {
        private readonly TeamManager.TeamID m_id;

        public Team(TeamManager.TeamID id)
        {
            m_id = id;
        }

        public TeamManager.TeamID ID { get { return m_id; } }
    }
}
