// Stand-in for the Steam client API: CallResult, the handler for the result of one asynchronous call.
namespace Steamworks
{
    public sealed class CallResult<T> where T : struct
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);

        private readonly APIDispatchDelegate m_func;
        private SteamAPICall_t m_hAPICall = SteamAPICall_t.Invalid;

        private CallResult(APIDispatchDelegate func)
        {
            m_func = func;
        }

        public static CallResult<T> Create(APIDispatchDelegate func)
        {
            return new CallResult<T>(func);
        }

        /// <summary>
        /// Waits for that call instead of the one set before: once its result is ready,
        /// SteamAPI.RunCallbacks hands it to the handler, once.
        /// </summary>
        public void Set(SteamAPICall_t hAPICall)
        {
            if (m_hAPICall != SteamAPICall_t.Invalid)
            {
                SteamAPI.UnregisterCallResult(m_hAPICall.m_SteamAPICall);
            }
            m_hAPICall = hAPICall;
            if (hAPICall != SteamAPICall_t.Invalid)
            {
                SteamAPI.RegisterCallResult(hAPICall.m_SteamAPICall, Dispatch);
            }
        }

        private void Dispatch(object result)
        {
            m_hAPICall = SteamAPICall_t.Invalid;
            if (m_func == null)
            {
                return;
            }
            if (result is T)
            {
                m_func((T)result, false);
            }
            else
            {
                m_func(default(T), true);
            }
        }
    }
}
