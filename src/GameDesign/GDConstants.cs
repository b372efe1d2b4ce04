namespace GameDesign
{
    public static class GDConstants
    {
        /// <summary>
        /// Seconds between two ticks of a continuing action.
        /// </summary>
        public const float TickInterval = 0.1f;

        /// <summary>
        /// Unity's Default layer, where effects are put.
        /// </summary>
        public const int DefaultLayer = 0;

        /// <summary>
        /// The layers projectiles collide with by default: the environment (Default) and the
        /// gameplay objects.
        /// </summary>
        public const int DefaultProjectileMask = 1 << 0 | 1 << 8;

        /// <summary>
        /// The layers that the spawn checks of deployables test: the environment (Default) and the
        /// gameplay objects.
        /// </summary>
        public const int SpawnDeployableCollisionMask = 1 << 0 | 1 << 8;

        /// <summary>
        /// Each machine changes the objects it controls, whoever caused the change.
        /// </summary>
        public const GDRemoteAffectMode DefaultRemoteAffectMode = GDRemoteAffectMode.LocalAffectsLocal | GDRemoteAffectMode.RemoteAffectsLocal;
    }
}
