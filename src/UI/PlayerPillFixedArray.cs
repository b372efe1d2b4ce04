using System;
using Engine;

namespace UI
{
    /// <summary>
    /// A fixed array of player name tags.
    /// </summary>
    [Serializable]
    public class PlayerPillFixedArray : ExtendedArray<UiPlayerPill>
    {
        public PlayerPillFixedArray(int size) : base(size)
        {
        }
    }
}
