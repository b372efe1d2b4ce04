namespace Engine
{
    public static class FloatExtensions
    {
        /// <summary>
        /// Floored modulo: the result lies in 0..modulus for a positive modulus, negatives included.
        /// </summary>
        public static float Mod(this float value, float modulus)
        {
            float result = value % modulus;
            if (result < 0f)
            {
                result += modulus;
            }
            return result;
        }

        /// <summary>
        /// The value moved by whole periods into the period centred on centre (from centre - half a
        /// period, included, to centre + half a period): 350 around 10 in 360 gives -10.
        /// </summary>
        public static float CenterAround(this float value, float centre, float period)
        {
            return centre + (value - centre + period * 0.5f).Mod(period) - period * 0.5f;
        }
    }
}
