using System;
using Engine;

namespace GameDesign
{
    /// <summary>
    /// The weapon slots of a carrier.
    /// </summary>
    [Serializable]
    public class GDWeaponEntryArray : ExtendedArray<GDWeaponEntry>
    {
        public GDWeaponEntryArray(int size) : base(size)
        {
        }
    }
}
