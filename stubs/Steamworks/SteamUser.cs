// Stand-in for the Steam client API: SteamUser (the account's id and the tickets the stand-in makes).
using System;
using System.Text;

namespace Steamworks
{
    public static class SteamUser
    {
        private const ulong k_individualAccountBase = 76561197960265728UL;

        private static readonly Random s_random = new Random();
        private static uint s_nextAuthTicket = 1;
        private static byte[] s_encryptedTicket;

        /// <summary>
        /// Nil unless SteamAPI.Init succeeded; else an id that stays the same for the local user.
        /// </summary>
        public static CSteamID GetSteamID()
        {
            if (!SteamAPI.Initialised)
            {
                return CSteamID.Nil;
            }
            return new CSteamID(k_individualAccountBase + Fnv1a(Environment.UserName));
        }

        /// <summary>
        /// Writes a ticket made by the stand-in (8 random bytes, the steam id, the app id) into
        /// the buffer, at most cbMaxTicket bytes. Invalid and size 0 unless initialised.
        /// </summary>
        public static HAuthTicket GetAuthSessionTicket(byte[] pTicket, int cbMaxTicket, out uint pcbTicket)
        {
            pcbTicket = 0;
            if (!SteamAPI.Initialised)
            {
                return HAuthTicket.Invalid;
            }
            byte[] ticket = new byte[20];
            byte[] nonce = new byte[8];
            s_random.NextBytes(nonce);
            Buffer.BlockCopy(nonce, 0, ticket, 0, 8);
            Buffer.BlockCopy(BitConverter.GetBytes(GetSteamID().m_SteamID), 0, ticket, 8, 8);
            Buffer.BlockCopy(BitConverter.GetBytes(SteamAPI.AppId.m_AppId), 0, ticket, 16, 4);
            int size = Math.Max(0, Math.Min(ticket.Length, Math.Min(cbMaxTicket, pTicket == null ? 0 : pTicket.Length)));
            if (size > 0)
            {
                Buffer.BlockCopy(ticket, 0, pTicket, 0, size);
            }
            pcbTicket = (uint)size;
            return new HAuthTicket(s_nextAuthTicket++);
        }

        /// <summary>
        /// Invalid unless initialised. Else the ticket (steam id, app id, unix time, then the
        /// included data) is ready at once, and the call's EncryptedAppTicketResponse_t comes with
        /// the next SteamAPI.RunCallbacks.
        /// </summary>
        public static SteamAPICall_t RequestEncryptedAppTicket(byte[] pDataToInclude, int cbDataToInclude)
        {
            if (!SteamAPI.Initialised)
            {
                return SteamAPICall_t.Invalid;
            }
            int dataSize = Math.Max(0, Math.Min(cbDataToInclude, pDataToInclude == null ? 0 : pDataToInclude.Length));
            byte[] ticket = new byte[20 + dataSize];
            Buffer.BlockCopy(BitConverter.GetBytes(GetSteamID().m_SteamID), 0, ticket, 0, 8);
            Buffer.BlockCopy(BitConverter.GetBytes(SteamAPI.AppId.m_AppId), 0, ticket, 8, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(DateTimeOffset.UtcNow.ToUnixTimeSeconds()), 0, ticket, 12, 8);
            if (dataSize > 0)
            {
                Buffer.BlockCopy(pDataToInclude, 0, ticket, 20, dataSize);
            }
            s_encryptedTicket = ticket;
            EncryptedAppTicketResponse_t response = new EncryptedAppTicketResponse_t();
            response.m_eResult = EResult.k_EResultOK;
            return SteamAPI.CompleteCall(response);
        }

        /// <summary>
        /// Copies the last ticket; false and size 0 when none was obtained or the buffer is too small.
        /// </summary>
        public static bool GetEncryptedAppTicket(byte[] pTicket, int cbMaxTicket, out uint pcbTicket)
        {
            pcbTicket = 0;
            if (s_encryptedTicket == null || pTicket == null || cbMaxTicket < s_encryptedTicket.Length || pTicket.Length < s_encryptedTicket.Length)
            {
                return false;
            }
            Buffer.BlockCopy(s_encryptedTicket, 0, pTicket, 0, s_encryptedTicket.Length);
            pcbTicket = (uint)s_encryptedTicket.Length;
            return true;
        }

        /// <summary>
        /// FNV-1a, 32 bits, over the UTF-8 bytes: the same text gives the same number on every run.
        /// </summary>
        private static uint Fnv1a(string text)
        {
            uint hash = 2166136261;
            foreach (byte b in Encoding.UTF8.GetBytes(text ?? ""))
            {
                hash ^= b;
                hash *= 16777619;
            }
            return hash;
        }
    }
}
