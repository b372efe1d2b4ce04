// Stand-in for the Unity engine: Texture, a data holder (no pixels are kept; nothing is drawn).
namespace UnityEngine
{
    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1,
    }

    public enum FilterMode
    {
        Bilinear = 1,
    }

    /// <summary>
    /// Base of the textures: the size given at creation and the sampling settings set.
    /// </summary>
    public class Texture : Object
    {
        private readonly int m_width;
        private readonly int m_height;

        internal Texture(int width, int height)
        {
            m_width = width;
            m_height = height;
        }

        public int width
        {
            get { return m_width; }
        }

        public int height
        {
            get { return m_height; }
        }

        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;

        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;

        public int anisoLevel { get; set; } = 1;
    }
}
