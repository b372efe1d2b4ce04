// Stand-in for the Unity engine: Material, a data holder (nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A shader's property values by name. Colours and vectors share one store, as in Unity; a
    /// property never set reads as zero.
    /// </summary>
    public class Material : Object
    {
        private const string c_mainTexture = "_MainTex";

        private readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Vector4> m_vectors = new Dictionary<string, Vector4>();
        private readonly Dictionary<string, Vector2> m_textureOffsets = new Dictionary<string, Vector2>();

        /// <summary>An empty material named after its shader.</summary>
        public Material(Shader shader)
        {
            name = shader == null ? "" : shader.name;
        }

        /// <summary>A copy of source: its name and every property value.</summary>
        public Material(Material source)
        {
            name = source.name;
            foreach (KeyValuePair<string, float> pair in source.m_floats)
            {
                m_floats.Add(pair.Key, pair.Value);
            }
            foreach (KeyValuePair<string, Vector4> pair in source.m_vectors)
            {
                m_vectors.Add(pair.Key, pair.Value);
            }
            foreach (KeyValuePair<string, Vector2> pair in source.m_textureOffsets)
            {
                m_textureOffsets.Add(pair.Key, pair.Value);
            }
        }

        /// <summary>The offset of the "_MainTex" texture.</summary>
        public Vector2 mainTextureOffset
        {
            get { return GetTextureOffset(c_mainTexture); }
            set { SetTextureOffset(c_mainTexture, value); }
        }

        public void SetFloat(string name, float value)
        {
            m_floats[name] = value;
        }

        public float GetFloat(string name)
        {
            float value;
            return m_floats.TryGetValue(name, out value) ? value : 0f;
        }

        public void SetVector(string name, Vector4 value)
        {
            m_vectors[name] = value;
        }

        public Vector4 GetVector(string name)
        {
            Vector4 value;
            return m_vectors.TryGetValue(name, out value) ? value : Vector4.zero;
        }

        /// <summary>
        /// Kept with the vectors, as in Unity.
        /// </summary>
        public void SetColor(string name, Color value)
        {
            m_vectors[name] = value;
        }

        public Color GetColor(string name)
        {
            return GetVector(name);
        }

        public void SetTextureOffset(string name, Vector2 value)
        {
            m_textureOffsets[name] = value;
        }

        public Vector2 GetTextureOffset(string name)
        {
            Vector2 value;
            return m_textureOffsets.TryGetValue(name, out value) ? value : Vector2.zero;
        }
    }
}
