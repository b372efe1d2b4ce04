// Stand-in for the Steam client API: SteamFriends (persona names, lobby membership, the overlay).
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

        /// <summary>
        /// The name of the local user or of another user the host side added; "[unknown]" else.
        /// </summary>
        public static string GetFriendPersonaName(CSteamID steamIDFriend)
        {
            if (SteamAPI.Initialised && steamIDFriend == SteamUser.GetSteamID())
            {
                return GetPersonaName();
            }
            SteamRemoteUser user = SteamHost.Find(steamIDFriend);
            return user != null ? user.PersonaName : "[unknown]";
        }

        /// <summary>
        /// True when the user is a member of the source (a lobby) that the local user is in.
        /// </summary>
        public static bool IsUserInSource(CSteamID steamIDUser, CSteamID steamIDSource)
        {
            SteamLobbies.Lobby lobby = SteamAPI.Initialised ? SteamLobbies.FindAsMember(SteamUser.GetSteamID(), steamIDSource) : null;
            return lobby != null && lobby.Members.Contains(steamIDUser);
        }

        public static void ActivateGameOverlayInviteDialog(CSteamID steamIDLobby)
        {
            if (SteamAPI.Initialised)
            {
                SteamHost.LastOverlay = "invite:" + steamIDLobby;
            }
        }

        /// <summary>
        /// Opens the overlay's page of that kind ("steamid": the profile) for the user.
        /// </summary>
        public static void ActivateGameOverlayToUser(string pchDialog, CSteamID steamID)
        {
            if (SteamAPI.Initialised)
            {
                SteamHost.LastOverlay = pchDialog + ":" + steamID;
            }
        }
    }
}
