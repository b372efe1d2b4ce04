using System;

namespace Engine
{
    /// <summary>
    /// Marks a ScriptableObject type as a game asset: how it is loaded and how it is listed.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class GameAssetAttribute : Attribute
    {
        public GameAssetAttribute(GameAssetLoadType loadType)
        {
            LoadType = loadType;
        }

        public GameAssetAttribute(int assetType)
        {
            AssetType = assetType;
        }

        public GameAssetAttribute(EAssetType assetType) : this((int)assetType)
        {
        }

        public GameAssetLoadType LoadType { get; private set; }
        public int AssetType { get; private set; }
        public string FriendlyName { get; set; }
        public bool LoadAtStartup { get; set; }
        public string Category { get; set; }
        public bool PrefixWithType { get; set; }
        public string RemovePrefix { get; set; }
    }
}
