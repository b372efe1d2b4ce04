/*
 * Runs or debug-draws a typed ExtendedArray of GDActions, in index order.
 */
using System;
using Engine;

namespace GameDesign
{
    /// <summary>
    /// Actions of one kind run in order; empty entries are skipped.
    /// </summary>
    [Serializable]
    public class GDActionArrayBase<T> : ExtendedArray<T> where T : GDAction
    {
        public GDActionArrayBase(int size) : base(size)
        {
        }

        public void Execute(ref GDContext context)
        {
            for (int i = 0; i < Length; ++i)
            {
                if (this[i] != null)
                {
                    // The context is passed by ref, so whatever one action assigns to it is what
                    // the next action receives.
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
