using Engine.UI;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// Shows the teams of the game lobby while a lobby page is open, kept up to date as players
    /// join, leave or change team.
    /// </summary>
    public class TeamsIndicator : MonoBehaviour
    {
        [ShowInUiEditor]
        public TableOfPlayers m_tableTeamA;

        [ShowInUiEditor]
        public TableOfPlayers m_tableTeamB;

        private readonly SimpleTableHelper m_tableHelper = new SimpleTableHelper();

        /// <summary>
        /// Shows the indicator with the teams as they are.
        /// </summary>
        public void Initialise()
        {
            this._SetActive(true);
            GameUpdate();
        }

        public void Shutdown()
        {
            this._SetActive(false);
        }

        public void GameUpdate()
        {
            m_tableHelper.PopulateSimpleTeamGame(m_tableTeamA, m_tableTeamB);
        }
    }
}
