using System;

namespace Engine
{
    /// <summary>
    /// Small helpers for any comparable type.
    /// </summary>
    public static class GenericUtils
    {
        /// <summary>
        /// The value, raised to min or lowered to max (max wins when min &gt; max).
        /// </summary>
        public static T Clamp<T>(T value, T min, T max) where T : IComparable<T>
        {
            if (value.CompareTo(min) < 0)
            {
                value = min;
            }
            if (value.CompareTo(max) > 0)
            {
                value = max;
            }
            return value;
        }
    }
}
