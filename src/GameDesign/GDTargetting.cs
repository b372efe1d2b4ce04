using Engine;
using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// How a weapon picks its target: the nearest object of the valid types that passes the filter,
    /// inside the shape placed at the carrier's centre and turned along its forward.
    /// </summary>
    [GameAsset(8, Category = "GameDesignTargetting", PrefixWithType = true, RemovePrefix = "GDTargetting")]
    public class GDTargetting : GDElement
    {
        [SerializeField]
        private GDShape m_shape = new GDShape();

        [SerializeField]
        [EnumFlags]
        private GDObjectType m_validTargetTypes = GDObjectType.Vehicle | GDObjectType.Deployable;

        /// <summary>
        /// Null: every object of the valid types may be targetted (the carrier itself never is).
        /// </summary>
        [SerializeField]
        private GDObjectFilter m_targetFilter = null;

        public GDShape Shape { get { return m_shape; } }
        public GDObjectType ValidTargetTypes { get { return m_validTargetTypes; } }
        public GDObjectFilter TargetFilter { get { return m_targetFilter; } }

        /// <summary>
        /// The runtime targetting of one weapon carried by the object.
        /// </summary>
        public GDTargettingInstance CreateInstance(GDObject carrier)
        {
            return new GDTargettingInstance(this, carrier);
        }
    }
}
