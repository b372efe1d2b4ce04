using UnityEngine;

namespace Engine
{
    /// <summary>
    /// Easing of values over time.
    /// </summary>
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
    }
}
