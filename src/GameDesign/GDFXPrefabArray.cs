using System;
using Engine;

namespace GameDesign
{
    /// <summary>
    /// The effect prefabs an object carries.
    /// </summary>
    [Serializable]
    public class GDFXPrefabArray : ExtendedArray<GDFX>
    {
        public GDFXPrefabArray(int size) : base(size)
        {
        }
    }
}
