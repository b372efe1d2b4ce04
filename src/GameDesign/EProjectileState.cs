namespace GameDesign
{
    /// <summary>
    /// The life of a pooled projectile: Alive while it flies, Dying for the one update between a
    /// hit found in a physics callback and its end, Dead once it can go back to its pool.
    /// </summary>
    public enum EProjectileState
    {
        Alive,
        Dying,
        Dead,
    }
}
