using Engine;
using UnityEngine;

namespace GameDesign
{
    /// <summary>
    /// A place the designer sets relative to a selected object: its cached pose moved by a local
    /// offset and turned by a local rotation.
    /// </summary>
    public class GDTransform : GDElement
    {
        [SerializeField]
        private GDObjectSelectorSingle m_relativeTo;

        [SerializeField]
        private Vector3 m_localOffset = Vector3.zero;

        [SerializeField]
        private Vector3 m_localRotation = Vector3.zero;

        /// <summary>
        /// Not located when the selected object is missing.
        /// </summary>
        public GenericTransform GetTransform(ref GDContext context, out bool located)
        {
            GDObject relativeTo = context.SelectObject(m_relativeTo);
            located = relativeTo != null;
            if (!located)
            {
                return GenericTransform.Identity;
            }
            return new GenericTransform(relativeTo.CachedPosition + relativeTo.CachedRotation * m_localOffset, relativeTo.CachedRotation * Quaternion.Euler(m_localRotation), relativeTo.CachedScale);
        }
    }
}
