using Engine;

namespace UI
{
    /// <summary>
    /// The local play sign-in page, where the players of a local game join with their pads. Only
    /// its page id is here; the page itself is not in the repository.
    /// </summary>
    public class MP_Local_Play_Sign_In
    {
        public static readonly int c_pageId = HashUtils.HashString("MP_Local_Play_Sign_In");
    }
}
