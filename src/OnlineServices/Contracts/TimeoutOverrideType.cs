namespace OnlineServices.Contracts
{
    /// <summary>
    /// A matchmaking timeout override. Matchmaking.Matchmake takes it but does not put it in the
    /// request, so the server's own timeout applies.
    /// </summary>
    public enum TimeoutOverrideType
    {
        Default,
    }
}
