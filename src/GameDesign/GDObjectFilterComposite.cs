namespace GameDesign
{
	using UnityEngine;
	using Engine;

#if UNITY_EDITOR
    using UnityEditor;
#endif

    public class GDObjectFilterComposite : GDObjectFilter
    {
        [SerializeField, ExtendedArrayColour(0xFFF8CC)]
        private GDObjectFilterArray m_filters = new GDObjectFilterArray(2);

        public override bool TestObject(GDObject testObj, GDObject referenceObj)
        {
            for (int i = 0, imax = m_filters.Length; i < imax; ++i)
            {
                if (!m_filters[i].TestObject(testObj, referenceObj))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
