using System;
using Engine;

namespace UI
{
    /// <summary>
    /// A fixed array of vehicle buttons.
    /// </summary>
    [Serializable]
    public class UiButtonVehicleExtendedArray : ExtendedArray<UiButtonVehicle>
    {
        public UiButtonVehicleExtendedArray(int size) : base(size)
        {
        }
    }
}
