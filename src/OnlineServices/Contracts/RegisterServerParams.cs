namespace OnlineServices.Contracts
{
    /// <summary>
    /// Lists a hosted game (GroupId is its host) in the server's browser for its game type.
    /// </summary>
    public class RegisterServerParams
    {
        public string SessionToken;
        public int NetworkVersion;
        public string GroupId;
        public string GameType;
        public string Description;
    }
}
