using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// A gameplay component of a game-design object (its states, its modifications, ...), found
    /// through <see cref="GDObject.GetGameplayComponent{T}"/>.
    /// </summary>
    public abstract class GDComponent : MonoBehaviour
    {
        /// <summary>
        /// The object this component belongs to, found on the same game object when it wakes.
        /// </summary>
        protected GDObject m_self;

        public virtual void OnDestroyComponent()
        {
        }

        /// <summary>
        /// Components with a lower order are updated first.
        /// </summary>
        public virtual int GetUpdateOrder()
        {
            return 0;
        }

        /// <summary>
        /// The frame's update of a component that its object updates (see
        /// <see cref="GDObject.AddUpdatedComponent"/>); nothing by default.
        /// </summary>
        public virtual void UpdateComponent()
        {
        }

        protected virtual void Awake()
        {
            m_self = GetComponent<GDObject>();
        }
    }
}
