using System;
using Game;
using OnlineServices.Contracts;

namespace OnlineServices
{
    /// <summary>
    /// The signed-in player's session with the web services: the session token that the calls send,
    /// and the id that groups this session's analytics events.
    /// </summary>
    public static class Account
    {
        private static string s_sessionToken = null;
        private static string s_analyticsSessionId = null;

        /// <summary>
        /// Null until a sign-in succeeds.
        /// </summary>
        public static string SessionToken
        {
            get { return s_sessionToken; }
        }

        /// <summary>
        /// A new id for each successful sign-in; null before the first.
        /// </summary>
        public static string AnalyticsSessionId
        {
            get { return s_analyticsSessionId; }
        }

        /// <summary>
        /// Signs in as the player with that platform id, proved by the platform's token. The session
        /// is dropped first, so the player counts as signed out until the server answers. The
        /// callback gets (true, null) or (false, error text).
        /// </summary>
        public static void SignIn(string platformId, Action<bool, string> onComplete)
        {
            s_sessionToken = null;

            PlatformHelpers.GetPlatformToken(token =>
            {
                SignInParams parameters = new SignInParams();
                parameters.PlatformType = PlatformHelpers.GetPlatformType();
                parameters.PlatformId = platformId;
                parameters.PlatformToken = token;

                ServiceCaller.CallServiceMethod(ServiceType.Account, "SignIn", parameters, (success, response) =>
                {
                    SignInResult result = success ? ServiceCaller.ConvertResponse<SignInResult>(response) : null;
                    if (result != null && !string.IsNullOrEmpty(result.SessionToken))
                    {
                        s_sessionToken = result.SessionToken;
                        s_analyticsSessionId = Guid.NewGuid().ToString("N");
                        onComplete(true, null);
                    }
                    else
                    {
                        onComplete(false, success ? "Bad Response" : response);
                    }
                }, 15);
            });
        }
    }
}
