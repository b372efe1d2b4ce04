// Stand-in for the Unity engine: HideFlags (kept, no effect).
using System;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        HideInHierarchy = 1,
        DontSave = 52,
    }
}
