using UnityEngine;

namespace Engine
{
    public static class Tween
    {
        /// <summary>
        /// Moves current toward target by the share that an exponential decay at this rate covers in
        /// dt, so the result does not depend on the frame rate.
        /// </summary>
        public static float FramerateCompensatedTween(float current, float target, float rate, float dt)
        {
            return current + (target - current) * (1f - Mathf.Exp(-rate * dt));
        }

        /// <summary>
        /// Turns current toward target by the same frame-rate independent share.
        /// </summary>
        public static Quaternion FramerateCompensatedTween(Quaternion current, Quaternion target, float rate, float dt)
        {
            return Quaternion.Slerp(current, target, 1f - Mathf.Exp(-rate * dt));
        }

        /// <summary>
        /// Smoothstep over 0..1 (clamped): 3t² - 2t³, at rest at both ends.
        /// </summary>
        public static float Smooth(float t)
        {
            t = Mathf.Clamp01(t);
            return t * t * (3f - 2f * t);
        }

        /// <summary>
        /// Smootherstep over 0..1 (clamped): 6t⁵ - 15t⁴ + 10t³, whose rate of change is also at rest
        /// at both ends.
        /// </summary>
        public static float Smoother(float t)
        {
            t = Mathf.Clamp01(t);
            return t * t * t * (t * (t * 6f - 15f) + 10f);
        }

        /// <summary>
        /// Quadratic ease in and out over 0..1: slow at both ends, half way at 0.5.
        /// </summary>
        public static float QuadEaseInOut(float t)
        {
            if (t < 0.5f)
            {
                return 2f * t * t;
            }
            return 1f - 2f * (1f - t) * (1f - t);
        }

        /// <summary>
        /// Circular ease in over 0..1: 1 - sqrt(1 - t²), slow at the start.
        /// </summary>
        public static float CircEaseIn(float t)
        {
            return 1f - Mathf.Sqrt(1f - t * t);
        }

        /// <summary>
        /// Circular ease out over 0..1: sqrt(1 - (t - 1)²), slow at the end.
        /// </summary>
        public static float CircEaseOut(float t)
        {
            return Mathf.Sqrt(1f - (t - 1f) * (t - 1f));
        }
    }
}
