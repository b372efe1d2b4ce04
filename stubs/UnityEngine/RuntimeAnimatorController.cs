// Stand-in for the Unity engine: RuntimeAnimatorController, an animation asset referenced only.
namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
    }
}
