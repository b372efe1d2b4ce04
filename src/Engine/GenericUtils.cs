using System;

namespace Engine
{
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

        /// <summary>
        /// Puts the values in a random order in place (each order equally likely), drawing from
        /// UnityEngine.Random.
        /// </summary>
        public static void Shuffle(int[] values)
        {
            for (int i = values.Length - 1; i > 0; --i)
            {
                int j = UnityEngine.Random.Range(0, i + 1);
                int swap = values[i];
                values[i] = values[j];
                values[j] = swap;
            }
        }
    }
}
