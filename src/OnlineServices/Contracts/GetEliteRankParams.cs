/*
 * Request parameters that hold only a session token.
 */
namespace OnlineServices.Contracts
{
    public class GetEliteRankParams
    {
        public string SessionToken;
    }
}
