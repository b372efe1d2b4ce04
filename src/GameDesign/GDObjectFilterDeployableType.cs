namespace GameDesign
{
    using UnityEngine;
    using Engine;
    using Gameplay;

#if UNITY_EDITOR
    using UnityEditor;
#endif

    public class GDObjectFilterDeployableType : GDObjectFilter
    {
        [SerializeField]
        private GDDeployable m_type;


        public override bool TestObject(GDObject testObj, GDObject referenceObj)
        {
            if(testObj is GDDeployableObject deployable)
            {
                return deployable.DeployableAsset == m_type;
            }

            return false;
        }
    }
}
