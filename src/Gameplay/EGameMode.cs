namespace Gameplay
{
    public enum EGameMode
    {
        Race,
        CaptureTheFlag,
        Elimination,
        LocalDeathmatch,
        Battle,
        TutorialRace,
        TutorialBattle,
        Debug,
        BombDelivery,
        Bounty,
        TeamDeathmatch,
        Territory,
        KingOfTheHill,

        /// <summary>
        /// A race against the clock, which counts up.
        /// </summary>
        HotPursuitRace,

        /// <summary>
        /// No mode chosen yet.
        /// </summary>
        Invalid = -1,
    }
}
