/*
 * Declares GDObjectFilterArray, a serializable ExtendedArray of GDObjectFilter built with a given
 * size.
 */
using System;
using Engine;

namespace GameDesign
{
    [Serializable]
    public class GDObjectFilterArray : ExtendedArray<GDObjectFilter>
    {
        public GDObjectFilterArray(int size) : base(size)
        {
        }
    }
}
