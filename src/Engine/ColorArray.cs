/*
 * Declares ColorArray, a serializable ExtendedArray of Unity Color values; the parameterless
 * constructor passes a size of zero.
 */
using System;
using UnityEngine;

namespace Engine
{
    [Serializable]
    public class ColorArray : ExtendedArray<Color>
    {
        public ColorArray() : base(0)
        {
        }

        public ColorArray(int size) : base(size)
        {
        }
    }
}
