using Steamworks;
using UnityEngine;

namespace Steam
{
    /// <summary>
    /// The game's access to the Steam client.
    /// </summary>
    public static class SteamModule
    {
        /// <summary>
        /// Steamworks' public test application; the shipped application id is not part of this code.
        /// </summary>
        private static readonly AppId_t s_appId = new AppId_t(480);

        /// <summary>
        /// True when the game runs through Steam and the Steam API is up. Otherwise Steam is asked
        /// to start the game again through itself, and this instance must quit.
        /// </summary>
        public static bool BootCheck()
        {
            if (SteamAPI.RestartAppIfNecessary(s_appId))
            {
                Debug.Log("SteamModule: the game was not launched through Steam; it is restarted through Steam and this instance quits.");
                return false;
            }
            if (!SteamAPI.Init())
            {
                Debug.LogError("SteamModule: SteamAPI.Init failed; the Steam client is not running.");
                return false;
            }
            return true;
        }
    }
}
