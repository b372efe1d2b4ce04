using Engine;
using UnityEngine;

namespace Gameplay
{
    /// <summary>
    /// Settings of play: how long a player may stay idle in an online match before being warned,
    /// then removed.
    /// </summary>
    [GameAsset(GameAssetLoadType.eLoadOnDemand, FriendlyName = "Gameplay Settings")]
    public class GameplaySettingsProperties : ScriptableObject
    {
        [SerializeField, Tooltip("Idle seconds before the inactivity warning")]
        private float m_inactivityWarningTime = 30.0f;

        [SerializeField, Tooltip("Idle seconds before the player is removed from the match")]
        private float m_inactivityKickTime = 60.0f;

        public float InactivityWarningTime { get { return m_inactivityWarningTime; } }
        public float InactivityKickTime { get { return m_inactivityKickTime; } }
    }
}
