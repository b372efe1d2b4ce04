namespace Engine
{
    /// <summary>
    /// When the game asset system loads an asset type.
    /// </summary>
    public enum GameAssetLoadType
    {
        eLoadAtBoot,
        eLoadOnDemand,
    }
}
