namespace Engine.DataAccessSystem
{
    /// <summary>
    /// The data objects of a manager, by their slot in <see cref="DataAccessManager.DataObjectArray"/>.
    /// The slot numbers are fixed: Persona.cs addresses the platform slot by its number, 6.
    /// </summary>
    public enum DataObjectTypes
    {
        Cloud = 0,
        NetworkShared = 1,
        Platform = 6,
    }
}
