// Stand-in for the Unity engine: Random (real maths).
using System;

namespace UnityEngine
{
    /// <summary>
    /// The engine's shared random number generator (xorshift128). It starts from a time-based
    /// seed, as in Unity; <see cref="InitState"/> makes the sequence repeatable.
    /// </summary>
    public static class Random
    {
        private static readonly object s_lock = new object();
        private static uint s_x;
        private static uint s_y;
        private static uint s_z;
        private static uint s_w;

        static Random()
        {
            InitState(Environment.TickCount);
        }

        /// <summary>Restarts the sequence from seed; the same seed gives the same values.</summary>
        public static void InitState(int seed)
        {
            lock (s_lock)
            {
                // Spread the seed over the four state words with a 64-bit mixer.
                ulong mix = (ulong)(uint)seed;
                s_x = NextSeedWord(ref mix);
                s_y = NextSeedWord(ref mix);
                s_z = NextSeedWord(ref mix);
                s_w = NextSeedWord(ref mix);
                if ((s_x | s_y | s_z | s_w) == 0u)
                {
                    s_w = 1u;
                }
            }
        }

        /// <summary>A random float in 0..1, both ends included.</summary>
        public static float value
        {
            get
            {
                return (NextUInt() & 0x7FFFFFu) / (float)0x7FFFFF;
            }
        }

        /// <summary>A random float between min and max, both included.</summary>
        public static float Range(float min, float max)
        {
            float result = min + (max - min) * value;
            float lo = Math.Min(min, max);
            float hi = Math.Max(min, max);
            return Math.Max(lo, Math.Min(hi, result));
        }

        /// <summary>
        /// A random integer from min (included) to max (excluded); min when they are equal. With
        /// min above max the result lies in max + 1 .. min.
        /// </summary>
        public static int Range(int min, int max)
        {
            if (min == max)
            {
                return min;
            }
            if (min < max)
            {
                ulong span = (ulong)((long)max - min);
                return (int)(min + (long)(NextUInt() % span));
            }
            ulong reverseSpan = (ulong)((long)min - max);
            return (int)(min - (long)(NextUInt() % reverseSpan));
        }

        private static uint NextUInt()
        {
            lock (s_lock)
            {
                uint t = s_x ^ (s_x << 11);
                s_x = s_y;
                s_y = s_z;
                s_z = s_w;
                s_w = s_w ^ (s_w >> 19) ^ t ^ (t >> 8);
                return s_w;
            }
        }

        private static uint NextSeedWord(ref ulong mix)
        {
            unchecked
            {
                mix += 0x9E3779B97F4A7C15ul;
                ulong v = mix;
                v = (v ^ (v >> 30)) * 0xBF58476D1CE4E5B9ul;
                v = (v ^ (v >> 27)) * 0x94D049BB133111EBul;
                v ^= v >> 31;
                return (uint)(v >> 16);
            }
        }
    }
}
