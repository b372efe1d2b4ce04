namespace Multiplayer
{
    /// <summary>
    /// A game that a server browser found: who hosts it and its description.
    /// </summary>
    public interface IAvailableGame
    {
        string Host { get; }

        string Description { get; }
    }
}
