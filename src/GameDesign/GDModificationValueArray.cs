using System;
using Engine;

namespace GameDesign
{
    /// <summary>
    /// The modifications a state (or a vehicle) holds, with their values.
    /// </summary>
    [Serializable]
    public class GDModificationValueArray : ExtendedArray<GDModificationValue>
    {
        public GDModificationValueArray() : base(0)
        {
        }
    }
}
