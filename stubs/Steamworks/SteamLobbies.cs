// Stand-in for the Steam client API: the lobbies Steam's servers keep, shared by the local user and
// the other users that the host side adds. Changes are announced with callbacks to the local user
// when it is a member (the other users are driven by the host side and read the state directly).
using System.Collections.Generic;

namespace Steamworks
{
    internal static class SteamLobbies
    {
        /// <summary>
        /// One lobby: members in the order they entered, the owner among them, and its data.
        /// </summary>
        internal sealed class Lobby
        {
            public CSteamID Id;
            public ELobbyType Type;
            public int MaxMembers;
            public CSteamID Owner;
            public readonly List<CSteamID> Members = new List<CSteamID>();
            public readonly Dictionary<string, string> Data = new Dictionary<string, string>();
        }

        /// <summary>
        /// A lobby's id: universe public (1), account type chat (7), the lobby instance flag.
        /// </summary>
        private const ulong k_lobbyIdBase = (1UL << 56) | (7UL << 52) | (0x40000UL << 32);

        private static readonly Dictionary<ulong, Lobby> s_lobbies = new Dictionary<ulong, Lobby>();
        private static uint s_nextAccount = 1;

        /// <summary>
        /// A new lobby owned by the user, who is its first member.
        /// </summary>
        public static Lobby Create(CSteamID owner, ELobbyType type, int maxMembers)
        {
            Lobby lobby = new Lobby();
            lobby.Id = new CSteamID(k_lobbyIdBase | s_nextAccount++);
            lobby.Type = type;
            lobby.MaxMembers = maxMembers;
            lobby.Owner = owner;
            lobby.Members.Add(owner);
            s_lobbies[lobby.Id.m_SteamID] = lobby;
            return lobby;
        }

        public static Lobby Find(CSteamID lobbyId)
        {
            Lobby lobby;
            return s_lobbies.TryGetValue(lobbyId.m_SteamID, out lobby) ? lobby : null;
        }

        /// <summary>
        /// The lobby when the user is one of its members, else null.
        /// </summary>
        public static Lobby FindAsMember(CSteamID user, CSteamID lobbyId)
        {
            Lobby lobby = Find(lobbyId);
            return lobby != null && lobby.Members.Contains(user) ? lobby : null;
        }

        /// <summary>
        /// The user enters the lobby unless it does not exist or is full; the other members are
        /// told that the user entered.
        /// </summary>
        public static EChatRoomEnterResponse Join(CSteamID user, CSteamID lobbyId)
        {
            Lobby lobby = Find(lobbyId);
            if (lobby == null)
            {
                return EChatRoomEnterResponse.k_EChatRoomEnterResponseDoesntExist;
            }
            if (lobby.Members.Contains(user))
            {
                return EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess;
            }
            if (lobby.Members.Count >= lobby.MaxMembers)
            {
                return EChatRoomEnterResponse.k_EChatRoomEnterResponseFull;
            }
            lobby.Members.Add(user);
            AnnounceMemberChange(lobby, user, EChatMemberStateChange.k_EChatMemberStateChangeEntered);
            return EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess;
        }

        /// <summary>
        /// The user leaves; an owner who leaves hands the lobby to the member who entered first,
        /// and the last one out closes it. The others are told that the user left.
        /// </summary>
        public static void Leave(CSteamID user, CSteamID lobbyId)
        {
            Lobby lobby = FindAsMember(user, lobbyId);
            if (lobby == null)
            {
                return;
            }
            lobby.Members.Remove(user);
            if (lobby.Members.Count == 0)
            {
                s_lobbies.Remove(lobby.Id.m_SteamID);
                return;
            }
            if (lobby.Owner == user)
            {
                lobby.Owner = lobby.Members[0];
            }
            AnnounceMemberChange(lobby, user, EChatMemberStateChange.k_EChatMemberStateChangeLeft);
        }

        /// <summary>
        /// Only the owner writes lobby data; every member is told that it changed.
        /// </summary>
        public static bool SetData(CSteamID user, CSteamID lobbyId, string key, string value)
        {
            Lobby lobby = FindAsMember(user, lobbyId);
            if (lobby == null || lobby.Owner != user || key == null)
            {
                return false;
            }
            lobby.Data[key] = value ?? string.Empty;
            AnnounceDataChange(lobby);
            return true;
        }

        /// <summary>
        /// Only the owner hands the lobby over, to another member; every member is told.
        /// </summary>
        public static bool SetOwner(CSteamID user, CSteamID lobbyId, CSteamID newOwner)
        {
            Lobby lobby = FindAsMember(user, lobbyId);
            if (lobby == null || lobby.Owner != user || !lobby.Members.Contains(newOwner))
            {
                return false;
            }
            lobby.Owner = newOwner;
            AnnounceDataChange(lobby);
            return true;
        }

        /// <summary>
        /// Posts the callback when the member is the local user.
        /// </summary>
        public static void Notify(CSteamID member, object callback)
        {
            if (SteamAPI.Initialised && member == SteamUser.GetSteamID())
            {
                SteamAPI.PostCallback(callback);
            }
        }

        public static void Reset()
        {
            s_lobbies.Clear();
            s_nextAccount = 1;
        }

        private static void AnnounceMemberChange(Lobby lobby, CSteamID user, EChatMemberStateChange change)
        {
            LobbyChatUpdate_t update = new LobbyChatUpdate_t();
            update.m_ulSteamIDLobby = lobby.Id.m_SteamID;
            update.m_ulSteamIDUserChanged = user.m_SteamID;
            update.m_rgfChatMemberStateChange = (uint)change;
            foreach (CSteamID member in lobby.Members)
            {
                if (member != user)
                {
                    Notify(member, update);
                }
            }
        }

        private static void AnnounceDataChange(Lobby lobby)
        {
            LobbyDataUpdate_t update = new LobbyDataUpdate_t();
            update.m_ulSteamIDLobby = lobby.Id.m_SteamID;
            update.m_ulSteamIDMember = lobby.Id.m_SteamID;
            foreach (CSteamID member in lobby.Members)
            {
                Notify(member, update);
            }
        }
    }
}
