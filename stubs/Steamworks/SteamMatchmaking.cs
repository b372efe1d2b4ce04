// Stand-in for the Steam client API: SteamMatchmaking, the local user's lobby calls. Nothing happens
// unless SteamAPI.Init succeeded. Results come as callbacks with the next SteamAPI.RunCallbacks.
namespace Steamworks
{
    public static class SteamMatchmaking
    {
        /// <summary>
        /// Makes a lobby owned by the local user, who enters it: LobbyCreated_t, then LobbyEnter_t.
        /// </summary>
        public static SteamAPICall_t CreateLobby(ELobbyType eLobbyType, int cMaxMembers)
        {
            if (!SteamAPI.Initialised)
            {
                return SteamAPICall_t.Invalid;
            }
            LobbyCreated_t created = new LobbyCreated_t();
            LobbyEnter_t entered = new LobbyEnter_t();
            if (cMaxMembers < 1 || cMaxMembers > 250)
            {
                created.m_eResult = EResult.k_EResultFail;
                SteamAPI.PostCallback(created);
                return SteamAPI.CompleteCall(created);
            }
            SteamLobbies.Lobby lobby = SteamLobbies.Create(SteamUser.GetSteamID(), eLobbyType, cMaxMembers);
            created.m_eResult = EResult.k_EResultOK;
            created.m_ulSteamIDLobby = lobby.Id.m_SteamID;
            entered.m_ulSteamIDLobby = lobby.Id.m_SteamID;
            entered.m_EChatRoomEnterResponse = (uint)EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess;
            SteamAPI.PostCallback(created);
            SteamAPI.PostCallback(entered);
            return SteamAPI.CompleteCall(created);
        }

        /// <summary>
        /// Enters the lobby: LobbyEnter_t with the response, then, once inside, the lobby's data
        /// (LobbyDataUpdate_t).
        /// </summary>
        public static SteamAPICall_t JoinLobby(CSteamID steamIDLobby)
        {
            if (!SteamAPI.Initialised)
            {
                return SteamAPICall_t.Invalid;
            }
            LobbyEnter_t entered = new LobbyEnter_t();
            entered.m_ulSteamIDLobby = steamIDLobby.m_SteamID;
            entered.m_EChatRoomEnterResponse = (uint)SteamLobbies.Join(SteamUser.GetSteamID(), steamIDLobby);
            SteamAPI.PostCallback(entered);
            if (entered.m_EChatRoomEnterResponse == (uint)EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess)
            {
                LobbyDataUpdate_t data = new LobbyDataUpdate_t();
                data.m_ulSteamIDLobby = steamIDLobby.m_SteamID;
                data.m_ulSteamIDMember = steamIDLobby.m_SteamID;
                SteamAPI.PostCallback(data);
            }
            return SteamAPI.CompleteCall(entered);
        }

        public static void LeaveLobby(CSteamID steamIDLobby)
        {
            if (SteamAPI.Initialised)
            {
                SteamLobbies.Leave(SteamUser.GetSteamID(), steamIDLobby);
            }
        }

        /// <summary>
        /// Nil unless the local user is in the lobby.
        /// </summary>
        public static CSteamID GetLobbyOwner(CSteamID steamIDLobby)
        {
            SteamLobbies.Lobby lobby = AsMember(steamIDLobby);
            return lobby != null ? lobby.Owner : CSteamID.Nil;
        }

        /// <summary>
        /// Only the owner hands the lobby to another member.
        /// </summary>
        public static bool SetLobbyOwner(CSteamID steamIDLobby, CSteamID steamIDNewOwner)
        {
            return SteamAPI.Initialised && SteamLobbies.SetOwner(SteamUser.GetSteamID(), steamIDLobby, steamIDNewOwner);
        }

        /// <summary>
        /// 0 unless the local user is in the lobby.
        /// </summary>
        public static int GetNumLobbyMembers(CSteamID steamIDLobby)
        {
            SteamLobbies.Lobby lobby = AsMember(steamIDLobby);
            return lobby != null ? lobby.Members.Count : 0;
        }

        public static CSteamID GetLobbyMemberByIndex(CSteamID steamIDLobby, int iMember)
        {
            SteamLobbies.Lobby lobby = AsMember(steamIDLobby);
            return lobby != null && iMember >= 0 && iMember < lobby.Members.Count ? lobby.Members[iMember] : CSteamID.Nil;
        }

        /// <summary>
        /// "" when the key is unset or the lobby unknown.
        /// </summary>
        public static string GetLobbyData(CSteamID steamIDLobby, string pchKey)
        {
            SteamLobbies.Lobby lobby = SteamLobbies.Find(steamIDLobby);
            string value;
            return lobby != null && pchKey != null && lobby.Data.TryGetValue(pchKey, out value) ? value : string.Empty;
        }

        /// <summary>
        /// Only the owner writes; every member gets LobbyDataUpdate_t.
        /// </summary>
        public static bool SetLobbyData(CSteamID steamIDLobby, string pchKey, string pchValue)
        {
            return SteamAPI.Initialised && SteamLobbies.SetData(SteamUser.GetSteamID(), steamIDLobby, pchKey, pchValue);
        }

        private static SteamLobbies.Lobby AsMember(CSteamID steamIDLobby)
        {
            return SteamAPI.Initialised ? SteamLobbies.FindAsMember(SteamUser.GetSteamID(), steamIDLobby) : null;
        }
    }
}
