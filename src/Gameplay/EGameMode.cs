namespace Gameplay
{
    /// <summary>
    /// The rules a level is played by.
    /// </summary>
    public enum EGameMode
    {
        Race,
        CaptureTheFlag,
        Elimination,
        LocalDeathmatch,

        /// <summary>
        /// No mode chosen yet.
        /// </summary>
        Invalid = -1,
    }
}
