namespace OnlineServices.Contracts
{
    /// <summary>
    /// Sign-in request: the player's platform id with the platform's token for it.
    /// </summary>
    public class SignInParams
    {
        public AccountPlatformType PlatformType;
        public string PlatformId;
        public string PlatformToken;
    }
}
