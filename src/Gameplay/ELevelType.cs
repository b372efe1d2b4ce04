namespace Gameplay
{
    /// <summary>
    /// What kind of level a level is: a debug level, a race track or a battle arena.
    /// </summary>
    public enum ELevelType
    {
        Debug,
        Track,
        Arena,
    }
}
