using Engine;

namespace UI
{
    /// <summary>
    /// The overlay that explains the vehicles' abilities, opened from the vehicle selection. Only its page id is here; the page itself is not in the repository.
    /// </summary>
    public class OP_AbilitiesHelp
    {
        public static readonly int c_pageId = HashUtils.HashString("OP_AbilitiesHelp");
    }
}
