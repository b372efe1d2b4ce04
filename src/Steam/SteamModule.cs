using System;
using System.Text;
using Steamworks;
using UnityEngine;

namespace Steam
{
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
            s_initialised = true;
            return true;
        }

        /// <summary>
        /// Delivers the Steam callbacks and call results that are due; called once a frame.
        /// </summary>
        public static void Update()
        {
            if (s_initialised)
            {
                SteamAPI.RunCallbacks();
            }
        }

        /// <summary>
        /// The ticket of a new auth session, as hexadecimal text; empty when Steam gives none.
        /// </summary>
        public static string GetAuthToken()
        {
            byte[] ticket = new byte[c_maxTicketSize];
            uint ticketSize;
            HAuthTicket handle = SteamUser.GetAuthSessionTicket(ticket, ticket.Length, out ticketSize);
            StringBuilder token = new StringBuilder();
            if (handle.m_HAuthTicket != HAuthTicket.Invalid.m_HAuthTicket)
            {
                for (int i = 0; i < ticketSize; ++i)
                {
                    token.Append(ticket[i].ToString("X2"));
                }
            }
            return token.ToString();
        }

        /// <summary>
        /// Asks Steam for the encrypted app ticket, the proof that this user owns the game. The
        /// callback gets its bytes once Steam answers, or null when Steam refuses or is not running.
        /// </summary>
        public static void GetEncryptedAppTicket(Action<byte[]> callback)
        {
            SteamAPICall_t call = SteamUser.RequestEncryptedAppTicket(null, 0);
            if (call == SteamAPICall_t.Invalid)
            {
                callback(null);
                return;
            }
            CallResult<EncryptedAppTicketResponse_t> result = CallResult<EncryptedAppTicketResponse_t>.Create((response, ioFailure) =>
            {
                byte[] ticket = new byte[c_maxTicketSize];
                uint ticketSize;
                if (ioFailure || response.m_eResult != EResult.k_EResultOK || !SteamUser.GetEncryptedAppTicket(ticket, ticket.Length, out ticketSize))
                {
                    callback(null);
                    return;
                }
                Array.Resize(ref ticket, (int)ticketSize);
                callback(ticket);
            });
            result.Set(call);
        }

        public static string GetLoggedInUserName()
        {
            return SteamFriends.GetPersonaName();
        }

        private const int c_maxTicketSize = 1024;

        private static bool s_initialised;
    }
}
