using Engine;

namespace UI
{
    /// <summary>
    /// The in-game pause page, from which the settings pages are opened during a match. Only its
    /// page id is here; the page itself is not in the repository.
    /// </summary>
    public class MP_Game
    {
        public static readonly int c_pageId = HashUtils.HashString("MP_Game");
    }
}
