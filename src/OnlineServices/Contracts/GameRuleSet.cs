namespace OnlineServices.Contracts
{
    /// <summary>
    /// The kind of game a matchmaking request asks for (the playlists of the multiplayer menu); the
    /// server only matches requests of the same rule set.
    /// </summary>
    public enum GameRuleSet
    {
        Race,
        Battle,
        Elimination,
        Random,
    }
}
