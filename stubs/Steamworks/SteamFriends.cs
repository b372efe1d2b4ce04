// Stand-in for the Steam client API: SteamFriends (the local user's persona name).
using System;

namespace Steamworks
{
    public static class SteamFriends
    {
        /// <summary>
        /// "" unless SteamAPI.Init succeeded; else the local user's name.
        /// </summary>
        public static string GetPersonaName()
        {
            if (!SteamAPI.Initialised)
            {
                return "";
            }
            return Environment.UserName;
        }
    }
}
