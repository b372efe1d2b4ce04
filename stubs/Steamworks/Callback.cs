// Stand-in for the Steam client API: Callback, a handler for one kind of callback that Steam posts.
namespace Steamworks
{
    public sealed class Callback<T> where T : struct
    {
        public delegate void DispatchDelegate(T param);

        private readonly DispatchDelegate m_func;
        private bool m_registered;

        private Callback(DispatchDelegate func)
        {
            m_func = func;
        }

        /// <summary>
        /// From now on, SteamAPI.RunCallbacks hands every posted callback of type T to func.
        /// </summary>
        public static Callback<T> Create(DispatchDelegate func)
        {
            Callback<T> callback = new Callback<T>(func);
            SteamAPI.RegisterCallback(typeof(T), callback.Dispatch);
            callback.m_registered = true;
            return callback;
        }

        public void Unregister()
        {
            if (m_registered)
            {
                SteamAPI.UnregisterCallback(typeof(T), Dispatch);
                m_registered = false;
            }
        }

        private void Dispatch(object param)
        {
            m_func((T)param);
        }
    }
}
