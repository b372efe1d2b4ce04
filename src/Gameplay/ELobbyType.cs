namespace Gameplay
{
    /// <summary>
    /// How a game was set up: from the debug tools, the tutorial, quick or ranked matchmaking, a
    /// special event, local play on this machine, or by the system.
    /// </summary>
    public enum ELobbyType
    {
        Debug,
        Tutorial,
        Quick,
        Ranked,
        Event,
        Local,
        System,
    }
}
