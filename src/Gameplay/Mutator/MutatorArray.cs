using System;
using Engine;

namespace Gameplay.Mutator
{
    /// <summary>
    /// A serialisable list of rule overrides.
    /// </summary>
    [Serializable]
    public class MutatorArray : ExtendedArray<MutatorEntry>
    {
        public MutatorArray(int size) : base(size)
        {
        }
    }
}
