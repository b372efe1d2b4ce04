namespace GameDesign
{
    /// <summary>
    /// How an object stands to another: itself or an object of the same owner, an ally, or an enemy.
    /// </summary>
    [System.Flags]
    public enum GDObjectRelationship
    {
        None = 0,
        Self = 1 << 0,
        Ally = 1 << 1,
        Enemy = 1 << 2,
    }
}
