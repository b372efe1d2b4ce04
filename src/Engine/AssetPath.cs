using System;

namespace Engine
{
    /// <summary>
    /// The path of a file the game streams in when it is needed (such as a loading image).
    /// </summary>
    [Serializable]
    public class AssetPath
    {
        [UnityEngine.SerializeField]
        private string m_path;

        public string Path { get { return m_path; } }
    }
}
