// Stand-in for the Unity engine: UnityEngine.Rendering.ShadowCastingMode (nothing casts shadows here).
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1,
        TwoSided = 2,
        ShadowsOnly = 3,
    }
}
