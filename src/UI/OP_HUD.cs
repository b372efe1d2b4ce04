using Engine;

namespace UI
{
    /// <summary>
    /// The in-game HUD overlay (timers, scores, abilities), closed while the vehicles are chosen at the start of a match. Only its page id is here; the page itself is not in the repository.
    /// </summary>
    public class OP_HUD
    {
        public static readonly int c_pageId = HashUtils.HashString("OP_HUD");
    }
}
