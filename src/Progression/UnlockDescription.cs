using System;
using Progression.Shared;
using UnityEngine;

namespace Progression
{
    /// <summary>
    /// An item a player can unlock: its id and what it gives.
    /// </summary>
    [Serializable]
    public class UnlockDescription
    {
        [SerializeField]
        private string m_id;
        [SerializeField]
        private ERewardType m_type;

        public UnlockDescription(string id, ERewardType type)
        {
            m_id = id;
            m_type = type;
        }

        public string Id { get { return m_id; } }

        public ERewardType GetUnlockType()
        {
            return m_type;
        }
    }
}
