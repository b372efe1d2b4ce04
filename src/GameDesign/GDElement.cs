using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// Base of every game-design asset. The serialisation callbacks let an asset work out what it
    /// derives from its serialised fields.
    /// </summary>
    public abstract class GDElement : ScriptableObject, ISerializationCallbackReceiver
    {
        public virtual void OnEnable()
        {
        }

        public virtual void OnDisable()
        {
        }

        public virtual void OnBeforeSerialize()
        {
        }

        public virtual void OnAfterDeserialize()
        {
        }

        /// <summary>
        /// Draws what the asset tests or affects, for debugging; nothing by default.
        /// </summary>
        public virtual void DebugDraw(ref GDContext context)
        {
        }
    }
}
