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

        /// <summary>
        /// True when the local lead entrant plays in this team.
        /// </summary>
        public bool IsFriendly()
        {
            EntrantSystem entrants = EntrantSystem.Instance();
            GameDesign.GDEntrantObject lead = entrants != null ? entrants.LocalLeadEntrant : null;
            return lead != null && lead.Team != null && lead.Team.ID == m_id;
        }
    }
}
