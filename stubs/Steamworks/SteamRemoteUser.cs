// Stand-in for the Steam client API, host side: another Steam user, as on another machine, whose
// lobby and P2P calls a test makes. It shares the lobbies and packets of the local client.
namespace Steamworks
{
    public sealed class SteamRemoteUser
    {
        private readonly CSteamID m_id;
        private readonly string m_personaName;

        internal SteamRemoteUser(CSteamID id, string personaName)
        {
            m_id = id;
            m_personaName = personaName;
        }

        public CSteamID SteamID { get { return m_id; } }

        public string PersonaName { get { return m_personaName; } }

        public CSteamID CreateLobby(ELobbyType type, int maxMembers)
        {
            return SteamLobbies.Create(m_id, type, maxMembers).Id;
        }

        public EChatRoomEnterResponse JoinLobby(CSteamID lobbyId)
        {
            return SteamLobbies.Join(m_id, lobbyId);
        }

        public void LeaveLobby(CSteamID lobbyId)
        {
            SteamLobbies.Leave(m_id, lobbyId);
        }

        /// <summary>
        /// Writes lobby data as the owner; false when this user does not own the lobby.
        /// </summary>
        public bool SetLobbyData(CSteamID lobbyId, string key, string value)
        {
            return SteamLobbies.SetData(m_id, lobbyId, key, value);
        }

        public bool SendP2PPacket(CSteamID receiver, byte[] data, EP2PSend sendType, int channel)
        {
            return SteamP2P.Send(m_id, receiver, data, (uint)data.Length, sendType, channel);
        }

        /// <summary>
        /// Takes the oldest packet sent to this user on the channel; null when there is none.
        /// </summary>
        public byte[] ReadP2PPacket(int channel, out CSteamID sender, out EP2PSend sendType)
        {
            SteamP2P.Packet packet = SteamP2P.Peek(m_id, channel, false);
            sender = packet != null ? packet.Sender : CSteamID.Nil;
            sendType = packet != null ? packet.SendType : EP2PSend.k_EP2PSendUnreliable;
            if (packet == null)
            {
                return null;
            }
            SteamP2P.Remove(packet);
            return packet.Data;
        }
    }
}
