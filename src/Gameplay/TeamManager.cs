namespace Gameplay
{
    /// <summary>
    /// The teams of a level.
    /// </summary>
    public class TeamManager
    {
        /// <summary>
        /// A team; also its index in per-team tables.
        /// </summary>
        public enum TeamID
        {
            TeamA,
            TeamB,
        }
    }
}
