namespace GameDesign
{
    using UnityEngine;
    using Engine;
    using Gameplay;

#if UNITY_EDITOR
    using UnityEditor;
#endif

    public class GDObjectFilterCategory : GDObjectFilter
    {
        public override bool TestObject(GDObject testObj, GDObject referenceObj)
        {
            GDObjectCategory objCategory = testObj.GetObjectCategory();
            if ((objCategory & m_keepCategories) != 0)
            {
                return true;
            }

            return false;
        }

        [SerializeField, EnumFlags]
        protected GDObjectCategory m_keepCategories = 0;
    }
}
