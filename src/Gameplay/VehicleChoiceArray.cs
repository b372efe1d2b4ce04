/*
 * Declares VehicleChoiceArray, a serializable ExtendedArray of VehicleChoice built with a given
 * size.
 */
using System;
using Engine;

namespace Gameplay
{
    [Serializable]
    public class VehicleChoiceArray : ExtendedArray<VehicleChoice>
    {
        public VehicleChoiceArray(int size) : base(size)
        {
        }
    }
}
