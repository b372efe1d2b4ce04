using System;
using Engine;

namespace GameDesign
{
    /// <summary>
    /// Physical actions run in order in a physics step; empty entries are skipped.
    /// </summary>
    [Serializable]
    public class GDPhysicalActionArray : ExtendedArray<GDPhysicalAction>
    {
        public GDPhysicalActionArray() : base(0)
        {
        }

        public GDPhysicalActionArray(int size) : base(size)
        {
        }

        public void Execute(ref GDContext context)
        {
            for (int i = 0; i < Length; ++i)
            {
                if (this[i] != null)
                {
                    this[i].Execute(ref context);
                }
            }
        }

        public void DebugDraw(ref GDContext context)
        {
            for (int i = 0; i < Length; ++i)
            {
                if (this[i] != null)
                {
                    this[i].DebugDraw(ref context);
                }
            }
        }
    }
}
