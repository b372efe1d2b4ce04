namespace OnlineServices.Contracts
{
    /// <summary>
    /// The session token that the other calls send to identify the signed-in player.
    /// </summary>
    public class SignInResult
    {
        public string SessionToken;
    }
}
