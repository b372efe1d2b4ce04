namespace OnlineServices.Contracts
{
    /// <summary>
    /// The server's answer about the special event: the event running now, null when none is.
    /// </summary>
    public class GetCurrentEventResult
    {
        public Event CurrentEvent;
    }
}
