/*
 * Evaluates a list of GDConditions as a single AND test, and can debug-draw every one of them.
 */
using System;
using Engine;

namespace GameDesign
{
    /// <summary>
    /// Conditions that must all hold; empty entries are skipped.
    /// </summary>
    [Serializable]
    public class GDConditionArray : ExtendedArray<GDCondition>
    {
        public GDConditionArray() : base(0)
        {
        }

        public GDConditionArray(int size) : base(size)
        {
        }

        public bool AreFulfilled(ref GDContext context)
        {
            for (int i = 0; i < Length; ++i)
            {
                // Stops at the first failing condition, so later ones are not evaluated. Null
                // entries count as met, so an empty or all-null array is fulfilled.
                if (this[i] != null && !this[i].IsFulfilledInternal(ref context))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Draws every non-null condition, whether or not it currently holds.
        /// </summary>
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
