using System;

namespace GameDesign
{
    /// <summary>
    /// Physical actions run in order in a physics step; empty entries are skipped.
    /// </summary>
    [Serializable]
    public class GDPhysicalActionArray : GDActionArrayBase<GDPhysicalAction>
    {
        public GDPhysicalActionArray() : base(0)
        {
        }

        public GDPhysicalActionArray(int size) : base(size)
        {
        }
    }
}
