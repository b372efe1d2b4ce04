using System;
using Engine;

namespace GameDesign
{
    /// <summary>
    /// Actions run in order; empty entries are skipped.
    /// </summary>
    [Serializable]
    public class GDActionArray : ExtendedArray<GDAction>
    {
        public GDActionArray() : base(0)
        {
        }

        public GDActionArray(int size) : base(size)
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
