using System;
using Engine;

namespace Gameplay
{
    /// <summary>
    /// A serialisable list of vehicle choices.
    /// </summary>
    [Serializable]
    public class VehicleChoiceArray : ExtendedArray<VehicleChoice>
    {
        public VehicleChoiceArray(int size) : base(size)
        {
        }
    }
}
