// Stand-in for the Steam client API: SteamAPI. Steam is an app store, so this answers unpaid: the
// program was not launched through Steam and must be restarted through it. Only a test's own call
// to MarkLaunchedThroughSteam changes that.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamAPI
    {
        private static bool s_launchedThroughSteam;
        private static bool s_initialised;
        private static AppId_t s_appId = AppId_t.Invalid;
        private static ulong s_nextCall = 1;
        private static readonly Dictionary<ulong, object> s_callResults = new Dictionary<ulong, object>();
        private static readonly Dictionary<ulong, Action<object>> s_callHandlers = new Dictionary<ulong, Action<object>>();
        private static readonly List<KeyValuePair<Type, Action<object>>> s_callbackHandlers = new List<KeyValuePair<Type, Action<object>>>();
        private static readonly Queue<object> s_postedCallbacks = new Queue<object>();

        /// <summary>
        /// True once Init has connected to the Steam client.
        /// </summary>
        internal static bool Initialised
        {
            get { return s_initialised; }
        }

        /// <summary>
        /// The app id last passed to RestartAppIfNecessary; the stand-in writes it into tickets.
        /// </summary>
        internal static AppId_t AppId
        {
            get { return s_appId; }
        }

        /// <summary>
        /// True when the program must quit and be started again through Steam.
        /// </summary>
        public static bool RestartAppIfNecessary(AppId_t ownAppId)
        {
            s_appId = ownAppId;
            return !s_launchedThroughSteam;
        }

        /// <summary>
        /// Connects to the Steam client, which runs only for a program launched through it.
        /// </summary>
        public static bool Init()
        {
            s_initialised = s_launchedThroughSteam;
            return s_initialised;
        }

        /// <summary>
        /// True while the Steam client runs: once Init has connected to it.
        /// </summary>
        public static bool IsSteamRunning()
        {
            return s_initialised;
        }

        /// <summary>
        /// Hands every ready call result to the CallResult set for it, once; then every callback
        /// posted before this call, in order, to each Callback registered for its type.
        /// </summary>
        public static void RunCallbacks()
        {
            List<ulong> calls = new List<ulong>(s_callHandlers.Keys);
            calls.Sort();
            foreach (ulong call in calls)
            {
                Action<object> handler;
                object result;
                if (!s_callHandlers.TryGetValue(call, out handler) || !s_callResults.TryGetValue(call, out result))
                {
                    continue;
                }
                s_callHandlers.Remove(call);
                s_callResults.Remove(call);
                handler(result);
            }
            int posted = s_postedCallbacks.Count;
            for (int i = 0; i < posted; i++)
            {
                object callback = s_postedCallbacks.Dequeue();
                foreach (KeyValuePair<Type, Action<object>> registered in s_callbackHandlers.ToArray())
                {
                    if (registered.Key == callback.GetType())
                    {
                        registered.Value(callback);
                    }
                }
            }
        }

        /// <summary>
        /// For tests only: the program counts as launched through Steam (or not, with false).
        /// Pending call results and callbacks, lobbies, P2P packets and the other users are
        /// dropped; registered Callbacks stay.
        /// </summary>
        public static void MarkLaunchedThroughSteam(bool launched)
        {
            s_launchedThroughSteam = launched;
            s_initialised = false;
            s_callResults.Clear();
            s_callHandlers.Clear();
            s_postedCallbacks.Clear();
            SteamLobbies.Reset();
            SteamP2P.Reset();
            SteamHost.Reset();
        }

        /// <summary>
        /// Posts a callback for the local user; the next RunCallbacks delivers it.
        /// </summary>
        internal static void PostCallback(object callback)
        {
            s_postedCallbacks.Enqueue(callback);
        }

        internal static void RegisterCallback(Type type, Action<object> handler)
        {
            s_callbackHandlers.Add(new KeyValuePair<Type, Action<object>>(type, handler));
        }

        internal static void UnregisterCallback(Type type, Action<object> handler)
        {
            s_callbackHandlers.RemoveAll(registered => registered.Key == type && registered.Value == handler);
        }

        /// <summary>
        /// A new call whose result is ready at once; the next RunCallbacks delivers it.
        /// </summary>
        internal static SteamAPICall_t CompleteCall(object result)
        {
            ulong call = s_nextCall++;
            s_callResults[call] = result;
            return new SteamAPICall_t(call);
        }

        internal static void RegisterCallResult(ulong call, Action<object> handler)
        {
            s_callHandlers[call] = handler;
        }

        internal static void UnregisterCallResult(ulong call)
        {
            s_callHandlers.Remove(call);
        }
    }
}
