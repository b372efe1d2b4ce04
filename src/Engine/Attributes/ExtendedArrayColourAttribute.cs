using System;

namespace Engine
{
    /// <summary>
    /// The colour the inspector draws an extended array in, as 0xRRGGBB or "#RRGGBBAA".
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ExtendedArrayColourAttribute : Attribute
    {
        public ExtendedArrayColourAttribute(int colour)
        {
            Colour = colour.ToString("X6");
        }

        public ExtendedArrayColourAttribute(string colour)
        {
            Colour = colour;
        }

        public string Colour { get; private set; }
    }
}
