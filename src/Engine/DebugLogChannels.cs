namespace Engine
{
    /// <summary>
    /// The colours (0xRRGGBB) that the debug log gives to its channels of entries.
    /// </summary>
    public static class DebugLogChannels
    {
        /// <summary>
        /// Game-design states.
        /// </summary>
        public const int States = 0x9C009D;
    }
}
