using OnlineServices.Utility;
using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// How much damage something takes before it is destroyed.
    /// </summary>
    public class GDHealth : GDElement, IChecksumable
    {
        [SerializeField]
        private float m_maxHealth = 100.0f;

        /// <summary>
        /// Adds the maximum health, which every machine of a network game must agree on.
        /// </summary>
        public void AppendToChecksum(SDBMHash hash)
        {
            hash.Append(m_maxHealth);
        }
    }
}
