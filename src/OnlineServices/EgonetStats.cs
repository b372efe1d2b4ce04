/*
 * Sends analytics events to the Egonet server in EgoNetSerialiser's binary format. Login gets a
 * platform ticket, posts it to LoginService.Login and sets m_isLoggedIn only on success. Callers
 * store one event with SetPendingData, which replaces any unsent earlier event. SendPendingData
 * then encodes and posts it, but only once logged in and a valid server is configured.
 */
using UnityEngine;

using OnlineServices.Contracts;
using OnlineServices;
using Game;
using System;
using System.IO;
using System.Collections.Generic;

namespace OnlineServices
{
    public static class EgonetStats
    {
        public class StatsRequest
        {
            public int SizeOfGroup;
            public string EventType;

            public string GameType;
            public string Vehicle;
        }

        /// <summary>
        /// Holds at most one queued event. Because it is public, it can also be assigned directly,
        /// bypassing SetPendingData.
        /// </summary>
        public static StatsRequest m_pendingData = null;

        private static bool m_isLoggedIn = false;
      
        public static void SetPendingData(StatsRequest data)
        {
            m_pendingData = data;
        }

        public static void SendPendingData()
        {
            // When not logged in or no server is configured, the pending event is kept, so a later
            // call can still send it.
            if (m_isLoggedIn == true && ServiceURLs.HaveValidEgonetServer() == true)
            {
                if (m_pendingData != null)
                {
                    Dictionary<string, object> args = new Dictionary<string, object>();

                    args.Add("EventType", m_pendingData.EventType);

                    args.Add("SizeOfGroup", m_pendingData.SizeOfGroup);

                    args.Add("GameType", m_pendingData.GameType);
                    args.Add("Vehicle", m_pendingData.Vehicle);

                    // Every event goes out with the fixed name "RaceStart"; what kind of event it
                    // is travels in EventType.
                    args.Add("Name", "RaceStart");

                    args.Add("SessionId", Account.AnalyticsSessionId);
                                        
                    // Converted to UTC so that the serialiser's epoch subtraction yields UTC
                    // seconds.
                    DateTime time = System.TimeZone.CurrentTimeZone.ToUniversalTime(System.DateTime.Now);

                    args.Add("Time", time);
                    
                    // 1024 is only the starting capacity; the stream grows as needed, and ToArray
                    // copies just the bytes written.
                    MemoryStream memoryStream = new MemoryStream(1024);
                    EgoNetSerialiser.Encode(memoryStream, args);
                    // Cleared once sent, so a failed event is dropped and not retried, a send meanwhile
                    // does not send it again, and an event set meanwhile waits for the next send.
                    m_pendingData = null;
                    
                    // The result is ignored, so nothing reports a failed send to the caller.
                    ServiceCaller.CallEgonetServiceMethod("Analytics.DataEvent", memoryStream.ToArray(), (success, result) =>
                                                          {
                                                          }, PostMethod.POST, 15);
                }
            }
        }

        public static void Login(string playerName, System.Action<bool> completionCallback)
        {
            // Reset first, so that while a login is in progress or after one fails,
            // SendPendingData stays blocked.
            m_isLoggedIn = false;

            if (ServiceURLs.HaveValidEgonetServer() == true)
            {

                // Login returns before the token arrives; completionCallback runs later, from
                // OnGetPlatformTokenComplete.
                PlatformHelpers.GetPlatformTokenForEgonet(ticket => OnGetPlatformTokenComplete(ticket, playerName, completionCallback));
            }
            else
            {
                completionCallback(false);
            }
        }
        
        private static void OnGetPlatformTokenComplete(byte[] ticket, string playerName, System.Action<bool> completionCallback)
        {
            // With no ticket, failure is reported without contacting the server.
            if (ticket != null)
            {
                Dictionary<string, object> args = new Dictionary<string, object>();

                args.Add("Name", playerName);

                // The ticket bytes are encoded as a "blob" record.
                args.Add("SteamTicket", ticket);
               
                MemoryStream memoryStream = new MemoryStream(2048);
                EgoNetSerialiser.Encode(memoryStream, args);

                ServiceCaller.CallEgonetServiceMethod("LoginService.Login", memoryStream.ToArray(), (success, result) =>
                {
                    // Only a successful reply sets the flag; a failure leaves the false that Login
                    // set.
                    if (success == true)
                    {
                        m_isLoggedIn = true;
                    }

                    completionCallback(success);
                }, PostMethod.POST, 15);

            }
            else
            {
                completionCallback(false);
            }
        }
    }
}
