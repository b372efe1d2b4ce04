/*
 * Applies one arithmetic step to design values, given an operator type and two floats.
 */
namespace GameDesign
{
    public static class GDOperator
    {
        /// <summary>
        /// a op b; None gives a.
        /// </summary>
        public static float Perform(GDOperatorType type, float a, float b)
        {
            switch (type)
            {
                case GDOperatorType.Add: return a + b;
                case GDOperatorType.Subtract: return a - b;
                case GDOperatorType.Multiply: return a * b;
                // This is float division, so a zero divisor gives infinity, or NaN for 0/0, and
                // never throws.
                case GDOperatorType.Divide: return a / b;
                default: return a;
            }
        }
    }
}
