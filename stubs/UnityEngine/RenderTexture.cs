// Stand-in for the Unity engine: RenderTexture, a data holder (there is no GPU; nothing is drawn).
namespace UnityEngine
{
    public enum RenderTextureFormat
    {
        ARGB32 = 0,
    }

    /// <summary>
    /// A texture that cameras draw into. With no GPU to lose it, it counts as created from its
    /// construction until it is destroyed.
    /// </summary>
    public sealed class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : base(width, height)
        {
        }

        public bool IsCreated()
        {
            return !m_destroyed;
        }
    }
}
