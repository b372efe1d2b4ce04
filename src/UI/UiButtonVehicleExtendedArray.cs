/*
 * A serializable ExtendedArray of UiButtonVehicle whose constructor hands the requested size
 * straight to the base class.
 */
using System;
using Engine;

namespace UI
{
    [Serializable]
    public class UiButtonVehicleExtendedArray : ExtendedArray<UiButtonVehicle>
    {
        public UiButtonVehicleExtendedArray(int size) : base(size)
        {
        }
    }
}
