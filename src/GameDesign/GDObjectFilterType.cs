namespace GameDesign
{
    using UnityEngine;
    using Engine;
    using Gameplay;

#if UNITY_EDITOR
    using UnityEditor;
#endif

    public class GDObjectFilterType : GDObjectFilter
    {
        public override bool TestObject(GDObject testObj, GDObject referenceObj)
        {
            GDObjectType objType = testObj.GetObjectType();
            if ((objType & m_keepTypes) != 0)
            {
                if (m_keepRelation == GDObjectRelationship.None)
                {
                    return true;
                }
                else
                {
                    GDObjectRelationship relationship = testObj.CalculateObjectRelationship(referenceObj);

                    if ((relationship & m_keepRelation) != 0)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        [SerializeField, EnumFlags]
        protected GDObjectType m_keepTypes = GDObjectType.Vehicle;

        [SerializeField, EnumFlags]
        protected GDObjectRelationship m_keepRelation = GDObjectRelationship.None;
    }
}
