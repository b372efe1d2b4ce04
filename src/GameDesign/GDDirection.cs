/*
 * Abstract asset that computes a direction from a context; subclasses set isValid to false and
 * return Vector3.zero when their selected object is missing.
 */
using UnityEngine;
using Engine;

namespace GameDesign
{
    [DebugLogOptions(0xEEFF79, typeof(GDDirection), ShowLog = DebugEntryManager.ShowLogMode.On, ShowTimeStamp = false, ShowHierarchyIndicator = false, ShowPropertyLayout = true)]
    [GameAsset(8, Category = "GameDesignDirection", PrefixWithType = true, RemovePrefix = "GDDirection")]
    public abstract class GDDirection : GDElement
    {
        public abstract Vector3 GetDirection(ref GDContext context, out bool isValid);
    }
}
