namespace Gameplay
{
    /// <summary>
    /// The family a game mode belongs to: driving laps on a track, fighting in an arena, or the
    /// debug setup. Its value also indexes per-archetype tables.
    /// </summary>
    public enum EGameArchetype
    {
        Race,

        /// <summary>
        /// The same archetype as <see cref="Race"/>, by the name the match setup uses.
        /// </summary>
        Racing = Race,

        Battle,
        Debug,
    }
}
