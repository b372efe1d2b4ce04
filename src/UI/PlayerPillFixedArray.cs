/*
 * A serializable ExtendedArray of UiPlayerPill whose constructor only passes its size to the base.
 */
using System;
using Engine;

namespace UI
{
    [Serializable]
    public class PlayerPillFixedArray : ExtendedArray<UiPlayerPill>
    {
        public PlayerPillFixedArray(int size) : base(size)
        {
        }
    }
}
