using Engine;

namespace UI
{
    /// <summary>
    /// The overlay that counts down a wrecked player's respawn. Only its page id is here; the page itself is not in the repository.
    /// </summary>
    public class OP_RespawnTimer
    {
        public static readonly int c_pageId = HashUtils.HashString("OP_RespawnTimer");
    }
}
