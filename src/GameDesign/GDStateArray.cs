using System;
using Engine;

namespace GameDesign
{
    /// <summary>
    /// A list of states, as a state's asset names the states it overrides.
    /// </summary>
    [Serializable]
    public class GDStateArray : ExtendedArray<GDState>
    {
        public GDStateArray() : base(0)
        {
        }
    }
}
