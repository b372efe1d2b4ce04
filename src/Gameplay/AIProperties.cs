using Engine;
using UnityEngine;

namespace Gameplay
{
    /// <summary>
    /// Settings of the AI players: the title they show, and the names of the NPC descriptions by
    /// description index.
    /// </summary>
    [GameAsset(GameAssetLoadType.eLoadOnDemand, FriendlyName = "AI Properties")]
    public class AIProperties : ScriptableObject
    {
        [SerializeField]
        private int m_titleUnlockID;

        [SerializeField]
        private StringArray m_npcNames = new StringArray();

        /// <summary>
        /// The unlock id of the title shown under an AI player's name.
        /// </summary>
        public int TitleUnlockID { get { return m_titleUnlockID; } }

        public StringArray NpcNames { get { return m_npcNames; } }
    }
}
