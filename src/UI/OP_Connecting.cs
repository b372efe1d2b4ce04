using Engine;

namespace UI
{
    /// <summary>
    /// The overlay shown while the game connects to the online services; the title page closes it
    /// if it is left open. Only its page id is here; the overlay itself is not in the repository.
    /// </summary>
    public class OP_Connecting
    {
        public static readonly int c_pageId = HashUtils.HashString("OP_Connecting");
    }
}
