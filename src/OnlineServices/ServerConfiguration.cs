/*
 * Holds integer settings sent by the server, keyed by name. Initialise replaces the whole table
 * from a ServerValues entry list. GetValue looks up a KnowValues member by its enum name, so a
 * server entry is found only when its Name exactly matches a member's ToString text. Before
 * Initialise runs the table is empty and every lookup fails.
 */
using UnityEngine;
using OnlineServices.Contracts;

namespace OnlineServices
{
    public class ServerConfiguration
    {
        public enum KnowValues
        {
            /// <summary>
            /// Invalid is first, so default(KnowValues) is this member with value 0.
            /// </summary>
            Invalid,
            Config_MatchmakingTimeout_Soft,
            Config_MatchmakingTimeout_Hard,

            Config_DLCSkin1Available_Steam,
            Config_DLCSkin2Available_Steam,
            Config_DLCSkin3Available_Steam,
            Config_DLCSkin4Available_Steam,
            Config_DLCSkin5Available_Steam,
            Config_DLCSkin6Available_Steam,

            Config_DLCSkin1Available_PS4_SCEE,
            Config_DLCSkin2Available_PS4_SCEE,
            Config_DLCSkin3Available_PS4_SCEE,
            Config_DLCSkin4Available_PS4_SCEE,
            Config_DLCSkin5Available_PS4_SCEE,
            Config_DLCSkin6Available_PS4_SCEE,

            Config_DLCSkin1Available_PS4_SCEA,
            Config_DLCSkin2Available_PS4_SCEA,
            Config_DLCSkin3Available_PS4_SCEA,
            Config_DLCSkin4Available_PS4_SCEA,
            Config_DLCSkin5Available_PS4_SCEA,
            Config_DLCSkin6Available_PS4_SCEA,

            Config_DLCSkin1Available_XboxOne,
            Config_DLCSkin2Available_XboxOne,
            Config_DLCSkin3Available_XboxOne,
            Config_DLCSkin4Available_XboxOne,
            Config_DLCSkin5Available_XboxOne,
            Config_DLCSkin6Available_XboxOne,
        }

        /// <summary>
        /// Uses the default case-sensitive string comparer, so "config_matchmakingtimeout_soft"
        /// would not match Config_MatchmakingTimeout_Soft.
        /// </summary>
        private static System.Collections.Generic.Dictionary<string, int> s_values = new System.Collections.Generic.Dictionary<string,int>();
        
        public static void Initialise(OnlineServices.Contracts.ServerValues values)
        {
            // Cleared first so values from an earlier call do not survive; a duplicate Name in one
            // list makes Add throw, leaving the table partly filled.
            s_values.Clear();
 
            foreach (OnlineServices.Contracts.GameConfigEntry entry in values.Entries)
            {
                s_values.Add(entry.Name, entry.Value);
            }
        }

        /// <summary>
        /// If the registered name/value pair does not exist, value will be 0 and the function returns false
        /// Otherwise value will be correctly set and we return true.
        /// </summary>
        public static bool GetValue(KnowValues key, out int value)
        {
            // The key is the member's name, e.g. Config_MatchmakingTimeout_Hard looks up
            // "Config_MatchmakingTimeout_Hard". On a miss TryGetValue sets value to 0.
            return s_values.TryGetValue(key.ToString(), out value);
        }
    }
}
