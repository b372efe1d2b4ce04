using System.Collections.Generic;
using Engine.UI;
using Player;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// A table of players: one row per player, showing the player's name.
    /// </summary>
    public class TableOfPlayers : MonoBehaviour
    {
        [ShowInUiEditor]
        public UiText[] m_rows;

        /// <summary>
        /// Row i shows player i; the rows left over are hidden. Players beyond the last row are not
        /// shown.
        /// </summary>
        public void SetPlayers(List<Persona> players)
        {
            for (int i = 0; i < m_rows.Length; ++i)
            {
                bool used = i < players.Count;
                m_rows[i]._SetActive(used);
                if (used)
                {
                    m_rows[i].SetTranslation(players[i].GetName(), false);
                }
            }
        }
    }
}
