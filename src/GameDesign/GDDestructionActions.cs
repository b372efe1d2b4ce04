/*
 * Design asset that groups immunity conditions with the actions to run on destroy and on respawn,
 * exposed read-only to the code that evaluates them.
 */
using UnityEngine;
using Engine;

namespace GameDesign
{
    [GameAsset(8, Category = "GameDesignDestructionActions", PrefixWithType = true, RemovePrefix = "GDDestructionActions")]
    public class GDDestructionActions : GDElement
    {
        /// <summary>
        /// All three arrays are created inline, so a new asset has empty lists rather than
        /// unassigned ones.
        /// </summary>
        [SerializeField]
        private GDConditionArray m_immunityConditions = new GDConditionArray();
        [SerializeField]
        private GDActionArray m_onDestroy = new GDActionArray();
        [SerializeField]
        private GDActionArray m_onRespawn = new GDActionArray();

        public GDConditionArray ImmunityConditions
        {
            get
            {
                return m_immunityConditions;
            }
        }
        public GDActionArray OnRespawn
        {
            get
            {
                return m_onRespawn;
            }
        }
        public GDActionArray OnDestroy
        {
            get
            {
                return m_onDestroy;
            }
        }
    }
}
