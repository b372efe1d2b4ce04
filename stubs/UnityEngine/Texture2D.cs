// Stand-in for the Unity engine: Texture2D, a data holder (no pixels are kept).
namespace UnityEngine
{
    /// <summary>Unity's numbers for the formats the game's files use.</summary>
    public enum TextureFormat
    {
        RGB24 = 3,
        RHalf = 15,
        RFloat = 18,
    }

    public sealed class Texture2D : Texture
    {
        private readonly TextureFormat m_format;

        public Texture2D(int width, int height, TextureFormat format, bool mipChain, bool linear) : base(width, height)
        {
            m_format = format;
        }

        public TextureFormat format
        {
            get { return m_format; }
        }
    }
}
