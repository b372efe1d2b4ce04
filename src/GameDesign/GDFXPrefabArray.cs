/*
 * Declares GDFXPrefabArray, a serializable ExtendedArray of GDFX built with a given size.
 */
using System;
using Engine;

namespace GameDesign
{
    [Serializable]
    public class GDFXPrefabArray : ExtendedArray<GDFX>
    {
        public GDFXPrefabArray(int size) : base(size)
        {
        }
    }
}
