/*
 * Holds only the ShowLogMode switch, with logging either Off or On.
 */
namespace Engine
{
    public class DebugEntryManager
    {
        public enum ShowLogMode
        {
            Off,
            On,
        }
    }
}
