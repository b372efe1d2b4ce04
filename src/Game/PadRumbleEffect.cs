using UnityEngine;

namespace Game
{
    /// <summary>
    /// A rumble of a player's pad, as a design asset.
    /// </summary>
    public class PadRumbleEffect : ScriptableObject
    {
    }
}
