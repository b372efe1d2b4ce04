using UnityEngine;

namespace UI
{
    /// <summary>
    /// The picture of a pad's button layout, showing one of the layouts.
    /// </summary>
    public class UiPadMappingLayout : MonoBehaviour
    {
        private int m_layoutId;

        public int LayoutId { get { return m_layoutId; } }

        public void Set(int layoutId)
        {
            m_layoutId = layoutId;
        }
    }
}
