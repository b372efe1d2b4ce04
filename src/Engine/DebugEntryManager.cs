namespace Engine
{
    /// <summary>
    /// The debug log of game-design entries.
    /// </summary>
    public class DebugEntryManager
    {
        public enum ShowLogMode
        {
            Off,
            On,
        }
    }
}
