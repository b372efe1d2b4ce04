using UnityEngine;

namespace Engine
{
    /// <summary>
    /// The designer properties of one level; the asset is named after the level's scene. The
    /// engine part holds the design layers the level is built with; the game adds its own
    /// settings in a subclass.
    /// </summary>
    public class LevelPropertiesBase : ScriptableObject
    {
        [SerializeField, Tooltip("The design layers this level is built with")]
        private LevelLayer[] m_layers = new LevelLayer[0];

        public bool HasLayer(LevelLayer layer)
        {
            return System.Array.IndexOf(m_layers, layer) >= 0;
        }
    }
}
