namespace GameDesign
{
    using UnityEngine;
    using Engine;
    using Gameplay;

#if UNITY_EDITOR
    using UnityEditor;
#endif

    public class GDObjectFilterCondition : GDObjectFilter
    {
        [SerializeField, ExtendedArrayColour(0xFFF8CC)]
        private GDConditionArray m_conditionOnObjects = new GDConditionArray(1);

        public override bool TestObject(GDObject testObj, GDObject referenceObj)
        {
            if (referenceObj == null)
            {
                return false;
            }

            GDContext referenceContext = referenceObj.Context;
            referenceContext.CurrentObject = testObj;

            return m_conditionOnObjects.AreFulfilled(ref referenceContext);
        }
    }
}
