// Stand-in for the Unity engine: MeshRenderer, a data holder (nothing is drawn).
namespace UnityEngine
{
    /// <summary>
    /// The renderer of a MeshFilter's mesh.
    /// </summary>
    public class MeshRenderer : Renderer
    {
    }
}
