using System;

namespace Engine
{
    /// <summary>
    /// A reference to an asset by its name.
    /// </summary>
    [Serializable]
    public class AssetReference
    {
        [UnityEngine.SerializeField]
        private string m_referenceName;

        public string ReferenceName { get { return m_referenceName; } }
    }
}
