/*
 * Declares MutatorArray, a serializable ExtendedArray of MutatorEntry built with a given size.
 */
using System;
using Engine;

namespace Gameplay.Mutator
{
    [Serializable]
    public class MutatorArray : ExtendedArray<MutatorEntry>
    {
        public MutatorArray(int size) : base(size)
        {
        }
    }
}
