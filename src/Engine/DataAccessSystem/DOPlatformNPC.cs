using System.Collections.Generic;

namespace Engine.DataAccessSystem
{
    /// <summary>
    /// The platform data of an NPC or a guest, who have no account: taken from the NPC description
    /// of the current id, whose name is the entry of the AI properties' name table.
    /// </summary>
    public class DOPlatformNPC : DOPlatform
    {
        private int m_currentId = -1;

        public DOPlatformNPC(DataAccessManager manager, bool readEnabled, bool writeEnabled)
            : base(manager, readEnabled, writeEnabled)
        {
        }

        /// <summary>
        /// The NPC description index the data is read from; -1 for none.
        /// </summary>
        public int CurrentID { get { return m_currentId; } }

        public override void Initialise()
        {
            base.Initialise();
            m_currentId = -1;
        }

        public void SetCurrentID(int npcDescriptionIndex)
        {
            m_currentId = npcDescriptionIndex;
        }

        /// <summary>
        /// Fails without a description for the current id.
        /// </summary>
        protected override bool LoadFromOrigin(Dictionary<string, string> values)
        {
            Gameplay.AIProperties properties = GameAssetSystem.GetAsset<Gameplay.AIProperties>();
            if (properties == null || m_currentId < 0 || m_currentId >= properties.NpcNames.Length)
            {
                return false;
            }
            values[c_playerNameKey] = properties.NpcNames[m_currentId];
            return true;
        }
    }
}
