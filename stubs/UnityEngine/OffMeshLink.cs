// Stand-in for the Unity engine: OffMeshLink (keeps whether agents may use it and its cost override).
namespace UnityEngine
{
    public class OffMeshLink : Behaviour
    {
        public bool activated { get; set; } = true;
        public float costOverride { get; set; } = -1.0f;
    }
}
