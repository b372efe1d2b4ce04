// Stand-in for the Unity engine: AnimatorUpdateMode, the clock an animator runs on.
namespace UnityEngine
{
    public enum AnimatorUpdateMode
    {
        Normal,
        UnscaledTime,
    }
}
