using System.Collections.Generic;
using UnityEngine;

namespace Engine.Achievements
{
    /// <summary>
    /// The game module of the achievements: it keeps, for each player, the achievements triggered
    /// for them. Only local human players earn achievements; triggers for NPCs and for players of
    /// other machines are ignored.
    /// </summary>
    public class AchievementSystem : MonoBehaviour
    {
        private static AchievementSystem s_instance = null;

        private readonly Dictionary<Player.Persona, List<TriggeredAchievement>> m_triggered = new Dictionary<Player.Persona, List<TriggeredAchievement>>();

        public static AchievementSystem Instance()
        {
            return s_instance;
        }

        public void Trigger(Player.Persona persona, AchievementMonitor monitor, int value, string bespokeAchievementName)
        {
            if (persona == null || !persona.IsLocal || persona.IsNPC)
            {
                return;
            }
            List<TriggeredAchievement> triggered;
            if (!m_triggered.TryGetValue(persona, out triggered))
            {
                triggered = new List<TriggeredAchievement>();
                m_triggered.Add(persona, triggered);
            }
            triggered.Add(new TriggeredAchievement { Monitor = monitor, Value = value, BespokeAchievementName = bespokeAchievementName });
        }

        /// <summary>
        /// The achievements triggered for the player, in order; empty for none.
        /// </summary>
        public List<TriggeredAchievement> GetTriggeredAchievements(Player.Persona persona)
        {
            List<TriggeredAchievement> triggered;
            return m_triggered.TryGetValue(persona, out triggered) ? new List<TriggeredAchievement>(triggered) : new List<TriggeredAchievement>();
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
