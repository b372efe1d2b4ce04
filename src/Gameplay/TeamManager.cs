using UnityEngine;

namespace Gameplay
{
    /// <summary>
    /// The game module of the teams of a level, and the colours they are shown in: the local
    /// player's team in the friendly colour, the others in the enemy colour.
    /// </summary>
    public class TeamManager : MonoBehaviour
    {
        /// <summary>
        /// A team; also its index in per-team tables.
        /// </summary>
        public enum TeamID
        {
            TeamA,
            TeamB,
        }

        private static TeamManager s_instance = null;

        [SerializeField]
        private Color m_friendlyTeamColor = Color.blue;

        [SerializeField]
        private Color m_enemyTeamColor = Color.red;

        public static TeamManager Instance()
        {
            return s_instance;
        }

        public static int GetNumTeams()
        {
            return System.Enum.GetValues(typeof(TeamID)).Length;
        }

        public Color GetFriendlyTeamColor()
        {
            return m_friendlyTeamColor;
        }

        public Color GetEnemyTeamColor()
        {
            return m_enemyTeamColor;
        }

        void Awake()
        {
            s_instance = this;
        }

        void OnDestroy()
        {
            if (s_instance == this)
            {
                s_instance = null;
            }
        }
    }
}
