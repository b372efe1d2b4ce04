namespace GameDesign
{
    public static class GDConstants
    {
        /// <summary>
        /// Seconds between two ticks of a continuing action.
        /// </summary>
        public const float TickInterval = 0.1f;

        /// <summary>
        /// Each machine changes the objects it controls, whoever caused the change.
        /// </summary>
        public const GDRemoteAffectMode DefaultRemoteAffectMode = GDRemoteAffectMode.LocalAffectsLocal | GDRemoteAffectMode.RemoteAffectsLocal;
    }
}
