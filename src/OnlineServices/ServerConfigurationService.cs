using OnlineServices.Contracts;

namespace OnlineServices
{
    /// <summary>
    /// Fetches the server-driven settings and loads them into ServerConfiguration.
    /// </summary>
    public static class ServerConfigurationService
    {
        public delegate void OnGetServerValuesDelegate(bool success, string error, ServerValues values);

        /// <summary>
        /// On success ServerConfiguration holds exactly the server's values before the callback runs;
        /// on failure it keeps what it had.
        /// </summary>
        public static void GetServerValues(string sessionToken, OnGetServerValuesDelegate onCompletionDelegate)
        {
            GetServerValuesParams parameters = new GetServerValuesParams();
            parameters.SessionToken = sessionToken;

            ServiceCaller.CallServiceMethod(ServiceType.Configuration, "GetServerValues", parameters, (success, response) =>
            {
                ServerValues values = success ? ServiceCaller.ConvertResponse<ServerValues>(response) : null;
                if (values != null && values.Entries != null)
                {
                    ServerConfiguration.Initialise(values);
                    onCompletionDelegate(true, null, values);
                }
                else
                {
                    onCompletionDelegate(false, success ? "Bad Response" : response, null);
                }
            }, 15);
        }
    }
}
