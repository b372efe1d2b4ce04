using System.Collections.Generic;
using Engine;
using UnityEngine;

namespace Gameplay.Progression
{
    /// <summary>
    /// The player progression: the XP at which each level starts, and the items to unlock.
    /// </summary>
    [GameAsset(GameAssetLoadType.eLoadOnDemand, FriendlyName = "Progression Properties")]
    public class ProgressionProperties : ScriptableObject
    {
        /// <summary>
        /// The total XP at which level i + 1 starts (level 1 at 0 XP), rising.
        /// </summary>
        [SerializeField]
        private int[] m_levelXp = new int[0];

        [SerializeField]
        private List<global::Progression.UnlockDescription> m_unlocks = new List<global::Progression.UnlockDescription>();

        public int[] LevelXp { get { return m_levelXp; } }

        public List<global::Progression.UnlockDescription> Unlocks { get { return m_unlocks; } }
    }
}
