/*
 * Declares GDWeaponEntryArray, a serializable ExtendedArray of GDWeaponEntry built with a given
 * size.
 */
using System;
using Engine;

namespace GameDesign
{
    [Serializable]
    public class GDWeaponEntryArray : ExtendedArray<GDWeaponEntry>
    {
        public GDWeaponEntryArray(int size) : base(size)
        {
        }
    }
}
