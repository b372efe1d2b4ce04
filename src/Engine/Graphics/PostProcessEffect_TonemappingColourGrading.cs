namespace Engine.Graphics
{
    /// <summary>
    /// The tonemapping and colour grading effect: its tonemappers and the precisions of its
    /// colour-grading LUT.
    /// </summary>
    public class PostProcessEffect_TonemappingColourGrading
    {
        public enum ETonemapper
        {
            eNeutral,
            eCurve,
        }

        /// <summary>
        /// The value is the LUT's height; its square is the width.
        /// </summary>
        public enum EColourGradingPrecision
        {
            eNormal = 16,
            eHigh = 32,
        }
    }
}
