// Stand-in for the Unity engine: Shader, a name only (nothing is compiled or drawn).
namespace UnityEngine
{
    /// <summary>
    /// What a material is made from. There are no shader assets: Find gives a shader of that name.
    /// </summary>
    public sealed class Shader : Object
    {
        private Shader()
        {
        }

        public static Shader Find(string name)
        {
            Shader shader = new Shader();
            shader.name = name;
            return shader;
        }
    }
}
