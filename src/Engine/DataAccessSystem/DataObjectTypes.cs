namespace Engine.DataAccessSystem
{
    /// <summary>
    /// The data objects of a manager, by their slot in <see cref="DataAccessManager.DataObjectArray"/>.
    /// </summary>
    public enum DataObjectTypes
    {
        Cloud = 0,
        NetworkShared = 1,
        Platform = 6,
    }
}
