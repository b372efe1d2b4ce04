/*
 * Declares StringArray, a serializable ExtendedArray of strings; the parameterless constructor
 * passes a size of zero.
 */
using System;

namespace Engine
{
    [Serializable]
    public class StringArray : ExtendedArray<string>
    {
        public StringArray() : base(0)
        {
        }

        public StringArray(int size) : base(size)
        {
        }
    }
}
