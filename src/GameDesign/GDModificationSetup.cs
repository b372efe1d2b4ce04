namespace GameDesign
{
    /// <summary>
    /// The value each modification has when no actor holds it.
    /// </summary>
    public static class GDModificationSetup
    {
        /// <summary>
        /// 1 for the multipliers (no change), 0 for the others.
        /// </summary>
        public static float GetDefaultValue(GDModification modification)
        {
            switch (modification)
            {
                case GDModification.FiringRateMultiplier:
                    return 1.0f;
            }
            return 0.0f;
        }
    }
}
