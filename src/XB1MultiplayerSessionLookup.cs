/*
 * Hands out random 64-bit lobby IDs that are unique within the process. Each ID is mapped to a
 * session URI string in one static dictionary shared by all callers. GetUniqueLobbyID draws
 * candidates until one is not already a key, then reserves it with a null URI. RegisterSessionURI
 * later fills in or replaces that URI.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class XB1MultiplayerSessionLookup
{
    /// <summary>
    /// This is the lower bound for generated IDs: 10,000,000,000,000,000,000. It exceeds
    /// long.MaxValue, so it fits only in a ulong.
    /// </summary>
    private const ulong m_nUlongMin = 10000000000000000000;

    private static Dictionary<ulong, string> m_dictSessionURIs = new Dictionary<ulong, string>();

    private static ulong GenerateLobbyIDFromRandomUlong(ulong nMin, ulong nMax)
    {
        byte[] randomData = new byte[8];
        System.Random randomNumberGenerator = new System.Random();
        randomNumberGenerator.NextBytes(randomData);

        ulong nLobbyID = System.BitConverter.ToUInt64(randomData, 0);
        // Maps the raw value into the range from nMin up to but excluding nMax. With nMin 1e19 and
        // nMax ulong.MaxValue, the span is 8,446,744,073,709,551,615, so a raw value r becomes r %
        // span + 1e19. The value ulong.MaxValue itself is never produced.
        nLobbyID = (nLobbyID % (nMax - nMin) + nMin);
        return nLobbyID;
    }

    static public ulong GetUniqueLobbyID()
    {
        ulong nNewLobbyID = 0;

        do
        {
            nNewLobbyID = GenerateLobbyIDFromRandomUlong(m_nUlongMin, ulong.MaxValue);
        }
        while (HasRegisteredSessionURI(nNewLobbyID));

        // Reserving the ID now with a null URI makes later calls skip it, even before
        // RegisterSessionURI runs.
        m_dictSessionURIs.Add(nNewLobbyID, null);
        return nNewLobbyID;
    }

    static public void RegisterSessionURI(ulong nLobbyID, string strSessionURI)
    {
        // IDs not obtained from GetUniqueLobbyID are accepted too; unknown ones are simply added.
        if (m_dictSessionURIs.ContainsKey(nLobbyID))
        {
            m_dictSessionURIs[nLobbyID] = strSessionURI;
        }
        else
        {
            m_dictSessionURIs.Add(nLobbyID, strSessionURI);
        }
    }

    static public string GetSessionURI(ulong nLobbyID)
    {
        if (m_dictSessionURIs.ContainsKey(nLobbyID))
        {
            return m_dictSessionURIs[nLobbyID];
        }
        else
        {
            // Null is also returned for a reserved ID whose URI was never registered, so callers
            // cannot tell that case from an unknown ID.
            return null;
        }
    }

    static private bool HasRegisteredSessionURI(ulong nLobbyID)
    {
        return m_dictSessionURIs.ContainsKey(nLobbyID);
    }
}
