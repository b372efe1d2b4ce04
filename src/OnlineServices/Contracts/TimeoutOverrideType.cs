namespace OnlineServices.Contracts
{
    /// <summary>
    /// A matchmaking timeout override, sent with the matchmaking request. Default leaves the server's
    /// own timeout.
    /// </summary>
    public enum TimeoutOverrideType
    {
        Default,
    }
}
