using Player;
using UnityEngine;

namespace Engine.UI
{
    /// <summary>
    /// A widget of a page that the selection can rest on. The selected widget gets the players'
    /// input first.
    /// </summary>
    public class UiSelectable : MonoBehaviour
    {
        /// <summary>
        /// False greys the widget out: the selection passes over it.
        /// </summary>
        public bool interactable = true;

        private UiPage m_ownerPage;

        public Animator animator
        {
            get { return GetComponent<Animator>(); }
        }

        /// <summary>
        /// The page the widget is part of: the nearest page among its parents.
        /// </summary>
        public UiPage GetOwnerPage()
        {
            if (m_ownerPage == null)
            {
                for (Transform t = transform; t != null && m_ownerPage == null; t = t.parent)
                {
                    m_ownerPage = t.GetComponent<UiPage>();
                }
            }
            return m_ownerPage;
        }

        /// <summary>
        /// Called when the selection comes to the widget; force is true when it was put there
        /// whether or not the widget is interactable.
        /// </summary>
        public virtual void OnSelect(bool force)
        {
        }

        public virtual void OnDeselect(bool force)
        {
        }

        /// <summary>
        /// Takes the persona's input of this frame while the widget is selected; true when the
        /// widget used it, so that the page does not.
        /// </summary>
        public virtual bool _HandleInput(Persona persona)
        {
            return false;
        }
    }
}
