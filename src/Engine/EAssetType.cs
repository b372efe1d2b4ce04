namespace Engine
{
    /// <summary>
    /// Asset categories named by the game asset attribute.
    /// </summary>
    public enum EAssetType
    {
        State,
    }
}
