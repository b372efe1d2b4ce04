using UnityEngine;

namespace Multiplayer
{
    /// <summary>
    /// The log of the multiplayer code.
    /// </summary>
    public static class MPDebug
    {
        public static void LogWarning(string message)
        {
            Debug.LogWarning("[MP] " + message);
        }
    }
}
