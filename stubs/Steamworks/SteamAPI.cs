// Stand-in for the Steam client API: SteamAPI. Steam is an app store, so this answers unpaid: the
// program was not launched through Steam and must be restarted through it. Only a test's own call
// to MarkLaunchedThroughSteam changes that.
namespace Steamworks
{
    public static class SteamAPI
    {
        private static bool s_launchedThroughSteam;
        private static bool s_initialised;

        /// <summary>
        /// True when the program must quit and be started again through Steam.
        /// </summary>
        public static bool RestartAppIfNecessary(AppId_t ownAppId)
        {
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
        /// For tests only: the program counts as launched through Steam (or not, with false).
        /// </summary>
        public static void MarkLaunchedThroughSteam(bool launched)
        {
            s_launchedThroughSteam = launched;
            s_initialised = false;
        }
    }
}
