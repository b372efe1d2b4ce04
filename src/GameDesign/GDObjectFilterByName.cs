namespace GameDesign
{
    using UnityEngine;
    using Engine;
    using Gameplay;

#if UNITY_EDITOR
    using UnityEditor;
#endif

    public class GDObjectFilterByName : GDObjectFilter
    {
        public override bool TestObject(GDObject testObj, GDObject referenceObj)
        {
            int hash = testObj.NameHash;
            return (hash == m_hash);
        }

        public override void OnAfterDeserialize()
        {
            base.OnAfterDeserialize();
            m_hash = HashUtils.HashString(m_name);
        }

        public override void OnBeforeSerialize()
        {
            base.OnBeforeSerialize();
        }

        [SerializeField]
        private string m_name = string.Empty;
        private int m_hash;
    }
}
