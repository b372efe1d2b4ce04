/*
 * Request parameters that hold only a session token.
 */
namespace OnlineServices.Contracts
{
    public class GetServerValuesParams
    {
        public string SessionToken;
    }
}
