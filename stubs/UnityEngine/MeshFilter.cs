// Stand-in for the Unity engine: MeshFilter, a data holder.
namespace UnityEngine
{
    /// <summary>
    /// Holds the mesh that the object's MeshRenderer draws.
    /// </summary>
    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }
}
