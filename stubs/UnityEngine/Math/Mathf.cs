// Stand-in for the Unity engine: Mathf (real maths).
using System;

namespace UnityEngine
{
    /// <summary>
    /// Float maths helpers with Unity's behaviour: angles in radians for the trigonometric
    /// functions, clamped Lerp, Sign(0) = 1, and a deterministic
    /// gradient noise for PerlinNoise.
    /// </summary>
    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Deg2Rad = (float)(Math.PI / 180.0);
        public const float Rad2Deg = (float)(180.0 / Math.PI);
        /// <summary>The smallest positive float.</summary>
        public const float Epsilon = float.Epsilon;

        public static float Sin(float f) { return (float)Math.Sin(f); }
        public static float Cos(float f) { return (float)Math.Cos(f); }
        public static float Acos(float f) { return (float)Math.Acos(f); }
        public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
        public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
        public static float Exp(float power) { return (float)Math.Exp(power); }

        public static float Abs(float f) { return Math.Abs(f); }

        public static float Min(float a, float b) { return a < b ? a : b; }
        public static int Min(int a, int b) { return a < b ? a : b; }
        public static float Max(float a, float b) { return a > b ? a : b; }
        public static int Max(int a, int b) { return a > b ? a : b; }

        public static int RoundToInt(float f) { return (int)Math.Round(f); }

        /// <summary>1 for zero or positive values, -1 for negative ones.</summary>
        public static float Sign(float f) { return f >= 0f ? 1f : -1f; }

        /// <summary>value limited to min..max (min is tested first; NaN passes through).</summary>
        public static float Clamp(float value, float min, float max)
        {
            if (value < min)
            {
                return min;
            }
            if (value > max)
            {
                return max;
            }
            return value;
        }

        /// <summary>value limited to min..max (min is tested first).</summary>
        public static int Clamp(int value, int min, int max)
        {
            if (value < min)
            {
                return min;
            }
            if (value > max)
            {
                return max;
            }
            return value;
        }

        /// <summary>value limited to 0..1 (NaN passes through).</summary>
        public static float Clamp01(float value)
        {
            if (value < 0f)
            {
                return 0f;
            }
            if (value > 1f)
            {
                return 1f;
            }
            return value;
        }

        /// <summary>Blend from a to b; t is clamped to 0..1.</summary>
        public static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * Clamp01(t);
        }

        /// <summary>
        /// Smooth 2D gradient noise, about 0.5 on average and within 0..1. The same input always
        /// gives the same output; integer points give exactly 0.5.
        /// </summary>
        public static float PerlinNoise(float x, float y)
        {
            double fx = Math.Floor(x);
            double fy = Math.Floor(y);
            int cellX = (int)fx;
            int cellY = (int)fy;
            float dx = (float)(x - fx);
            float dy = (float)(y - fy);

            float n00 = LatticeGradient(cellX, cellY, dx, dy);
            float n10 = LatticeGradient(cellX + 1, cellY, dx - 1f, dy);
            float n01 = LatticeGradient(cellX, cellY + 1, dx, dy - 1f);
            float n11 = LatticeGradient(cellX + 1, cellY + 1, dx - 1f, dy - 1f);

            float u = Fade(dx);
            float v = Fade(dy);
            float bottom = n00 + (n10 - n00) * u;
            float top = n01 + (n11 - n01) * u;
            float noise = bottom + (top - bottom) * v;

            // The blend of these gradients stays within -1..1.
            return Clamp01(0.5f + 0.5f * noise);
        }

        /// <summary>6t^5 - 15t^4 + 10t^3: flat at 0 and 1 so cells join smoothly.</summary>
        private static float Fade(float t)
        {
            return t * t * t * (t * (t * 6f - 15f) + 10f);
        }

        /// <summary>Dot product of the offset (dx, dy) with the pseudo-random gradient of a lattice point.</summary>
        private static float LatticeGradient(int cellX, int cellY, float dx, float dy)
        {
            uint h = unchecked((uint)cellX * 0x9E3779B1u ^ (uint)cellY * 0x7FEB352Du);
            h ^= h >> 15;
            h = unchecked(h * 0x846CA68Bu);
            h ^= h >> 16;
            switch (h & 7u)
            {
                case 0: return dx;
                case 1: return -dx;
                case 2: return dy;
                case 3: return -dy;
                case 4: return dx + dy;
                case 5: return dy - dx;
                case 6: return dx - dy;
                default: return -dx - dy;
            }
        }
    }
}
