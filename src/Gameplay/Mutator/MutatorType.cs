namespace Gameplay.Mutator
{
    /// <summary>
    /// A rule of a game mode that a mutator overrides.
    /// </summary>
    public enum MutatorType
    {
        UltimateChargeModifier,
        BombPointsLimit,
        BombTimeLimit,
        FlagPointsLimit,
        FlagTimeLimit,
        RaceLapCount,
        TerritoryPointsLimit,
        TerritoryTimeLimit,
    }
}
