namespace OnlineServices.Contracts
{
    /// <summary>
    /// Asks for the registered games of a game type and network version.
    /// </summary>
    public class GetGamesParams
    {
        public string SessionToken;
        public int NetworkVersion;
        public string GameType;
    }
}
