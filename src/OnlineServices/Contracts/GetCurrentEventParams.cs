/*
 * The parameters EventService.GetCurrentEvent sends: only the session token.
 */
namespace OnlineServices.Contracts
{
    public class GetCurrentEventParams
    {
        public string SessionToken;
    }
}
