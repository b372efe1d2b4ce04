/*
 * Wraps the GameProgression GetCurrentEvent call. It fills GetCurrentEventParams with the session
 * token, passes it to ServiceCaller, and turns the reply into exactly one call of the completion
 * delegate.
 */
using OnlineServices.Contracts;

namespace OnlineServices
{
    /// <summary>
    /// Fetches the special event that the server runs now.
    /// </summary>
    public static class EventService
    {
        public delegate void OnGetCurrentEventDelegate(bool success, string error, GetCurrentEventResult currentEvent);

        public static void GetCurrentEvent(string sessionToken, OnGetCurrentEventDelegate onCompletionDelegate)
        {
            GetCurrentEventParams parameters = new GetCurrentEventParams();
            parameters.SessionToken = sessionToken;

            ServiceCaller.CallServiceMethod(ServiceType.GameProgression, "GetCurrentEvent", parameters, (success, response) =>
            {
                // A failed call skips conversion, and a conversion that yields null counts as a
                // failure. The error is "Bad Response" when the call succeeded but gave no result;
                // otherwise it is the raw response text.
                GetCurrentEventResult currentEvent = success ? ServiceCaller.ConvertResponse<GetCurrentEventResult>(response) : null;
                if (currentEvent != null)
                {
                    onCompletionDelegate(true, null, currentEvent);
                }
                else
                {
                    onCompletionDelegate(false, success ? "Bad Response" : response, null);
                }
            }, 15);
        }
    }
}
