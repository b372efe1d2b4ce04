using Engine.UI;
using Player;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// A player's level badge: the level of the local player with the platform id given.
    /// </summary>
    public class LevelIndicator : MonoBehaviour
    {
        [ShowInUiEditor]
        public UiText m_levelText;

        /// <summary>
        /// Shows the level of the local persona of that platform id; nothing when none has it.
        /// </summary>
        public void SetPlatformId(PlatformID platformId)
        {
            PersonaManager personas = PersonaManager.Instance();
            for (int i = 0; i < personas.GetPersonaCount(); ++i)
            {
                Persona persona = personas.GetPersonaByIndex(i);
                if (persona.PlatformID != null && platformId != null && persona.PlatformID.Value == platformId.Value)
                {
                    m_levelText.text = persona.GetDAO<DAOPlayerProgression>().Level.ToString();
                    return;
                }
            }
            m_levelText.text = string.Empty;
        }
    }
}
