using Engine;
using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// A volume of the level where objects of some categories may not be: deployables of those
    /// categories are not spawned inside it (see <see cref="GDActionSpawnDeployable"/>).
    /// </summary>
    public class GDDestroyObjectComponent : GDObject
    {
        [SerializeField]
        [EnumFlags]
        private GDObjectCategory m_excludedCategories;

        /// <summary>
        /// True when the category is one of the categories the volume excludes.
        /// </summary>
        public bool IsExclusionZoneFor(GDObjectCategory category)
        {
            return (m_excludedCategories & category) != 0;
        }
    }
}
