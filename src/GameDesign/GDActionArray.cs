using System;

namespace GameDesign
{
    /// <summary>
    /// Actions run in order; empty entries are skipped.
    /// </summary>
    [Serializable]
    public class GDActionArray : GDActionArrayBase<GDAction>
    {
        public GDActionArray() : base(0)
        {
        }

        public GDActionArray(int size) : base(size)
        {
        }
    }
}
