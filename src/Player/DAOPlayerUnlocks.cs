using System.Collections.Generic;
using Engine.DataAccessSystem;

namespace Player
{
    /// <summary>
    /// What a player has unlocked, which limits the customisation they may use.
    /// </summary>
    public class DAOPlayerUnlocks : DataAccessObject
    {
        private readonly List<string> m_newUnlocks = new List<string>();

        public DAOPlayerUnlocks()
        {
            AddProperty("NewUnlocks", DataAccessPropertyFlags.CloudAuthored, () => string.Join(",", m_newUnlocks), SetNewUnlocks);
        }

        /// <summary>
        /// The ids of the unlocks the player has not looked at yet.
        /// </summary>
        public List<string> NewUnlocks { get { return m_newUnlocks; } }

        /// <summary>
        /// The saved form: the ids separated by commas.
        /// </summary>
        private void SetNewUnlocks(string ids)
        {
            m_newUnlocks.Clear();
            if (!string.IsNullOrEmpty(ids))
            {
                m_newUnlocks.AddRange(ids.Split(','));
            }
        }
    }
}
