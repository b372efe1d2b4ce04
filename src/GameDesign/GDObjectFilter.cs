namespace GameDesign
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.Serialization;
    using Engine;

#if UNITY_EDITOR
    using UnityEditor;
#endif

    [DebugLogOptions(0xFFE322, typeof(GDObjectFilter), ShowLog = DebugEntryManager.ShowLogMode.On, ShowPropertyLayout = true)]
    [GameAsset(8, Category = "GameDesignObjectFilter", PrefixWithType = true, RemovePrefix = "GDObjectFilter")]
    public abstract class GDObjectFilter : GDElement
    {
        [SerializeField]
        [FormerlySerializedAs("m_compareTo")]
        protected GDObjectSelectorSingle m_useContextOf;

        [SerializeField]
        protected bool m_closestOnly;

        public void ApplyFilter(List<GDObject> objects, ref GDContext context)
        {
            GDObject objectToCompareTo = context.SelectObject(m_useContextOf);

            for (int i = objects.Count - 1; i >= 0; --i)
            {
                GDObject obj = objects[i];

                if (!TestObject(obj, objectToCompareTo))
                {
                    objects.RemoveAt(i);
                }
            }

            if(m_closestOnly && objects.Count > 1 && objectToCompareTo != null)
            {
                Vector3 position = objectToCompareTo.CachedPosition;

                float length = Vector3.SqrMagnitude(position - objects[0].CachedPosition);
                GDObject closestObject = objects[0];
                for (int i = 1; i < objects.Count; ++i)
                {
                    GDObject obj = objects[i];
                    float lengthTemp = Vector3.SqrMagnitude(position - obj.CachedPosition);
                    if (lengthTemp < length)
                    {
                        closestObject = obj;
                        length = lengthTemp;
                    }
                }
                objects.Clear();
                objects.Add(closestObject);
            }
        }

        public abstract bool TestObject(GDObject testObj, GDObject referenceObj);
    }
}
