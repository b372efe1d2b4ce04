namespace Engine
{
    /// <summary>
    /// Arithmetic helpers on floats.
    /// </summary>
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
    }
}
