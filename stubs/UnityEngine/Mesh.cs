// Stand-in for the Unity engine: Mesh, a data holder (no vertices are kept; nothing is drawn).
namespace UnityEngine
{
    /// <summary>
    /// Geometry; only its local bounding box is kept.
    /// </summary>
    public sealed class Mesh : Object
    {
        public Bounds bounds { get; set; }
    }
}
