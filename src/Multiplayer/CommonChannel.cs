namespace Multiplayer
{
    /// <summary>
    /// The kinds of traffic a connection carries, whatever the platform's channel ids.
    /// </summary>
    public enum CommonChannel
    {
        GameReliable,
        GameUnreliable,
        VOIP,
        ControlSignals,
    }
}
