using Engine.UI;
using Player;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// A player's name tag in a menu scene: the player's name, an optional slot number, the car
    /// chosen and whether it is locked in.
    /// </summary>
    public class UiPlayerPill : MonoBehaviour
    {
        [ShowInUiEditor] public UiText m_playerName;
        [ShowInUiEditor] public UiText m_position;
        [ShowInUiEditor] public UiText m_vehicleName;
        [ShowInUiEditor] public GameObject m_ready;

        private Persona m_persona;

        /// <summary>
        /// The player shown; null before the pill is set.
        /// </summary>
        public Persona Persona { get { return m_persona; } }

        /// <summary>
        /// Shows the player's lobby name, and the slot number (from 1) when position is 0 or more.
        /// </summary>
        public void Set(Persona persona, int position)
        {
            m_persona = persona;
            m_playerName.SetTranslation(persona.GetDAO<DAOLobby>().m_truncatedName);
            m_position.SetTranslation(position >= 0 ? (position + 1).ToString() : string.Empty);
        }

        public void SetVehicleName(string vehicleName)
        {
            m_vehicleName.SetTranslation(vehicleName);
        }

        public void SetReady(bool ready)
        {
            if (m_ready.activeSelf != ready)
            {
                m_ready.SetActive(ready);
            }
        }
    }
}
