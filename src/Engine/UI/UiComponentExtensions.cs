using UnityEngine;

namespace Engine.UI
{
    /// <summary>
    /// Helpers the pages call on their widgets.
    /// </summary>
    public static class UiComponentExtensions
    {
        /// <summary>
        /// Shows or hides the component's object, touching it only when its state differs.
        /// </summary>
        public static void _SetActive(this Component component, bool active)
        {
            if (component.gameObject.activeSelf != active)
            {
                component.gameObject.SetActive(active);
            }
        }
    }
}
