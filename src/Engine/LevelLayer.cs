namespace Engine
{
    /// <summary>
    /// A design layer of a level: the main design and one layer per game mode's objects. The
    /// values run from 0 without gaps.
    /// </summary>
    public enum LevelLayer
    {
        None,
        MainDesign,
        BombDelivery,
        Bounty,
        CaptureTheFlag,
        TeamDeathmatch,
        Territories,
        Elimination,
        Race,
        LocalDeathmatch,
    }
}
