// Stand-in for the Steam client API, host side: what a test does as the rest of the Steam world
// would (other users on other machines) and what it reads back of the local client (the overlay
// opened last, a lobby's type). The game's own code does not call it.
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamHost
    {
        private static readonly List<SteamRemoteUser> s_remoteUsers = new List<SteamRemoteUser>();
        private static uint s_nextRemoteAccount = 0xFFFF0000u;

        /// <summary>
        /// The overlay the game opened last: "steamid:&lt;user&gt;" for a profile, "invite:&lt;lobby&gt;"
        /// for the invite dialog; null when none was opened.
        /// </summary>
        public static string LastOverlay { get; internal set; }

        /// <summary>
        /// Another Steam user, as on another machine, with that persona name.
        /// </summary>
        public static SteamRemoteUser AddRemoteUser(string personaName)
        {
            CSteamID id;
            do
            {
                id = new CSteamID(76561197960265728UL + s_nextRemoteAccount++);
            }
            while (id == SteamUser.GetSteamID() || Find(id) != null);
            SteamRemoteUser user = new SteamRemoteUser(id, personaName);
            s_remoteUsers.Add(user);
            return user;
        }

        /// <summary>
        /// The type the lobby was made with; null when there is no such lobby.
        /// </summary>
        public static ELobbyType? GetLobbyType(CSteamID lobbyId)
        {
            SteamLobbies.Lobby lobby = SteamLobbies.Find(lobbyId);
            return lobby != null ? lobby.Type : (ELobbyType?)null;
        }

        internal static SteamRemoteUser Find(CSteamID id)
        {
            return s_remoteUsers.Find(user => user.SteamID == id);
        }

        internal static void Reset()
        {
            s_remoteUsers.Clear();
            s_nextRemoteAccount = 0xFFFF0000u;
            LastOverlay = null;
        }
    }
}
