using Engine;
using UnityEngine;

namespace Gameplay.Progression
{
    /// <summary>
    /// The game module of player progression: levels from XP and the items to unlock, as the
    /// progression properties give them.
    /// </summary>
    public class ProgressionSystem : MonoBehaviour
    {
        private static ProgressionSystem s_instance = null;

        private readonly ProgressionConfigurationData m_configurationData = new ProgressionConfigurationData();

        public static ProgressionSystem Instance()
        {
            return s_instance;
        }

        /// <summary>
        /// The progression settings the server gave; no event until one is given.
        /// </summary>
        public ProgressionConfigurationData ConfigurationData
        {
            get { return m_configurationData; }
        }

        /// <summary>
        /// How far the XP has gone from the start of the level toward the next one, 0..1; 1 at the
        /// last level.
        /// </summary>
        public float CalculateLevelThresholdRatioFromXp(int level, int xp)
        {
            int[] levelXp = GameAssetSystem.GetAsset<ProgressionProperties>().LevelXp;
            if (level < 1 || level >= levelXp.Length)
            {
                return 1.0f;
            }
            int start = levelXp[level - 1];
            int next = levelXp[level];
            return Mathf.Clamp01((float)(xp - start) / (next - start));
        }

        /// <summary>
        /// The unlock of that id, or null when there is none.
        /// </summary>
        public global::Progression.UnlockDescription GetUnlockDescriptionFromId(string id)
        {
            return GameAssetSystem.GetAsset<ProgressionProperties>().Unlocks.Find(u => u.Id == id);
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
