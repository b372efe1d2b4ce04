using System;

namespace Engine
{
    /// <summary>
    /// A serialisable list of strings.
    /// </summary>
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
