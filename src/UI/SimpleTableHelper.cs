using System;
using System.Collections.Generic;
using Gameplay;
using Player;

namespace UI
{
    /// <summary>
    /// Fills tables of players from the members of the game lobby: all of them in one table, or
    /// each team in its own.
    /// </summary>
    [Serializable]
    public class SimpleTableHelper
    {
        private readonly List<Persona> m_teamA = new List<Persona>();
        private readonly List<Persona> m_teamB = new List<Persona>();

        /// <summary>
        /// Every member of the game lobby, in lobby order.
        /// </summary>
        public void PopulateSimpleSoloGame(TableOfPlayers table)
        {
            m_teamA.Clear();
            GameLobbyGroup lobby = PersonaManager.Instance().GameLobby;
            for (int i = 0; i < lobby.MemberCount; ++i)
            {
                m_teamA.Add(lobby.GetMemberByArrayIndex(i));
            }
            table.SetPlayers(m_teamA);
        }

        /// <summary>
        /// The members of team A in the first table and those of team B in the second.
        /// </summary>
        public void PopulateSimpleTeamGame(TableOfPlayers tableTeamA, TableOfPlayers tableTeamB)
        {
            m_teamA.Clear();
            m_teamB.Clear();
            GameLobbyGroup lobby = PersonaManager.Instance().GameLobby;
            for (int i = 0; i < lobby.MemberCount; ++i)
            {
                Persona member = lobby.GetMemberByArrayIndex(i);
                if (member.GetDAO<DAOLobby>().TeamChoice == TeamManager.TeamID.TeamA)
                {
                    m_teamA.Add(member);
                }
                else
                {
                    m_teamB.Add(member);
                }
            }
            tableTeamA.SetPlayers(m_teamA);
            tableTeamB.SetPlayers(m_teamB);
        }
    }
}
